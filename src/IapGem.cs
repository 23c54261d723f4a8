/// <summary>
/// Mutable gem count that the delayed resend fills in on success.
/// </summary>
public class IapGem {
    public int m_gem_num;
    public IapGem(int gem_num)
    {
        m_gem_num = gem_num;
    }
}
