// The start: builds the level scene (level [LEVEL [GOAL]]) or the effects scene (effects) and runs
// its frames from the commands on standard input, one a line, showing the scene after each.
using System;

Func<string, bool> command;
Func<string> show;
if (args.Length > 0 && args[0] == "effects")
{
    Effects_Scene effects = new Effects_Scene();
    command = effects.Command;
    show = effects.Show;
}
else if (args.Length > 0 && args[0] == "level")
{
    Level_Scene level = new Level_Scene(args.Length > 1 ? int.Parse(args[1]) : 1, args.Length > 2 ? int.Parse(args[2]) : 10);
    command = level.Command;
    show = level.Show;
}
else
{
    Console.WriteLine("usage: level [LEVEL [GOAL]] | effects");
    return 2;
}

Console.WriteLine(show());
for (string line; (line = Console.ReadLine()) != null;)
{
    if (line.Trim().Length == 0) continue;
    if (command(line)) Console.WriteLine(show());
    else Console.WriteLine($"unknown command: {line}");
}
return 0;
