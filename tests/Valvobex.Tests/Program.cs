namespace Valvobex.Tests
{
    /// <summary>Runs a case that must not end a program, in a process of its own.</summary>
    static class Program
    {
        static void Main()
        {
            // the fault rests on thread timing: three rounds catch it where one may not
            for (int i = 0; i < 3; i++) ClientSocketTests.destroyWhileSending();
        }
    }
}
