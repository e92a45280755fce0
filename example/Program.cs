// Starts the game at the title and passes each typed command on; see README.md for the commands.
using System;
using UnityEngine;

Host.Start();
Console.WriteLine(Host.Screen());
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
    Console.WriteLine(Host.Execute(line.Trim()));
PlayerPrefs.Save();
