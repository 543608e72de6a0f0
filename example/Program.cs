// The start: loads the scene, then reads one command a line from standard input and prints the
// state after each, until the input ends.
using System;

GameScene scene = GameScene.Load();
Console.WriteLine(GameScene.Commands);
Console.WriteLine(scene.State());
for (string line; (line = Console.ReadLine()) != null;)
{
    scene.Run(line.Trim());
    Console.WriteLine(scene.State());
}
