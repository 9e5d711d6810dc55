namespace Main
{
    /// <summary>
    /// The main program's colours. Two reports alias it (using Color = Main.Color) and take
    /// nothing from it, so it holds nothing.
    /// </summary>
    public class Color
    {
    }
}
