// Stands in for MAUI's platform (Android, iOS, Windows): a console that runs the app headless and
// takes one command a line on stdin, printing the current page after each.
using ClientHost;

var host = Host.Start();
Console.Write(host.Show());
string? line;
while ((line = Console.ReadLine()) != null)
{
    line = line.Trim();
    if (line == "quit") break;
    if (line.Length == 0) continue;
    Console.WriteLine("> " + line);
    try { Console.Write(host.Do(line)); }
    catch (Exception e) { Console.WriteLine("error: " + e.Message); }
}
