using System;

/// <summary>
/// Starts the game in the garage and reads commands from standard input, one a line. The end of
/// input quits as the quit command does.
/// </summary>
public static class Program
{
    public static void Main()
    {
        var host = new Host();
        host.start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            try
            {
                if (!host.run(line))
                    return;
            }
            catch (NoObjectException e)
            {
                Console.WriteLine(e.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e);
            }
        }
        host.run("quit");
    }
}
