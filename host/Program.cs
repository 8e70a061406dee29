// The start: does Unity's part (builds the scene, runs frames, hands typed lines to the terminal).
public static class Program
{
    public static void Main(string[] args)
    {
    }
}
