// The start: builds the scene, then plays the game from commands typed one a line (see README).
using System;
using UnityEngine;

Scene.Build();
Console.WriteLine(Scene.Screen());
string line;
while (!Frame.QuitCalled && (line = Console.ReadLine()) != null)
{
    Console.WriteLine("> " + line);
    if (Scene.Run(line))
    {
        Console.WriteLine(Scene.Screen());
    }
}
if (Frame.QuitCalled)
{
    Console.WriteLine("The game quit.");
}
