// Stand-in of the catalogue back end (to be written).
public static class Program
{
    public static void Main(string[] args) { }
}
