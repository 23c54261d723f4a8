/// <summary>
/// Which click sound a button group plays.
/// </summary>
public enum ButtonSoundType
{
    Top,
    Side,
}
