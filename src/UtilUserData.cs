/// <summary>
/// The logged-in account; login (or a test) sets s_user_id.
/// </summary>
public class UtilUserData
{
    public static int s_user_id = 0;

    public static int GetUserId()
    {
        return s_user_id;
    }
}
