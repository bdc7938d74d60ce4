// The start: loads the game's scene, then reads the player's input, one command a line.
using System;

var scene = GameScene.Load();
for (string line; (line = Console.ReadLine()) != null;) scene.Do(line);
