// The example plays the Unity engine's part: it registers the three scenes, loads the first one and
// takes typed commands, one a line, as the keyboard, mouse and screen.
using System;
using System.Globalization;
using UnityEngine;

CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
Scenes.Register();
Host.Load("ProfilesMenu");
Host.Frame();
string line;
while ((line = Console.ReadLine()) != null && Shell.Run(line, Console.Out)) { }
Host.Quit();
