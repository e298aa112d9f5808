// Does Unity's part: builds the scene, then hands over to the stand-in player, which reads the
// input commands from standard input or from the script file given as the first argument.
public static class Program
{
    public static void Main(string[] args)
    {
        Scene.Build();
        UnityEngine.Player.Run(args);
    }
}
