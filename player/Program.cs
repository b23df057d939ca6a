// Starts the Player: reads commands, one a line, from the file given as the argument or from standard input.
using System;
using System.IO;

TextReader Commands = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
Player Game = Player.Start(Path.Combine(AppContext.BaseDirectory, "Resources"));
Console.WriteLine("Hex game started. Commands: tap X Y, drag DX, pinch D, press NAME, slide NAME V, key NAME, wait S, pause, resume, show, quit");
string Line;
while ((Line = Commands.ReadLine()) != null)
{
    if (args.Length > 0) Console.WriteLine("> " + Line);
    if (!Game.Run(Line)) break;
}
