// The phone stand-in's start: creates App, shows its MainPage, calls OnStart, then reads commands, one a line,
// from standard input and prints the screen after each. An exception that reaches the UI thread ends it with exit code 1.
using System;
using Stubs;

var phone = new Phone(Console.Out);
try
{
    phone.Start(() => new QuanoVel.App());
    phone.Screen();
    string line;
    while (!phone.Ended && (line = Console.ReadLine()) != null)
    {
        Console.WriteLine("> " + line);
        phone.Run(line);
    }
    return 0;
}
catch (Exception e)
{
    Console.WriteLine("crash: " + e);
    return 1;
}
