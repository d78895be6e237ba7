/*
 * Reads commands from standard input one line at a time and runs each against the scene that
 * Scene.Load builds. Each command goes to Screen (tap, show), EngineHost (wait) or
 * MultiplayerNetwork (server), and the loop stops on quit or at end of input.
 */
using System;
using System.Globalization;
using UnityEngine;
using ZalladexConnection;

// The host: loads the scene, then reads commands, one a line: tap PATH, wait SECONDS, show [PATH], server JSON, quit
public static class Program
{
	public static void Main()
	{
		Console.OutputEncoding = System.Text.Encoding.UTF8;
		Scene.Load();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// Drops a trailing " #" comment, so "wait 2 # settle" becomes "wait 2".
			line = line.Split(" #")[0].Trim();
			int space = line.IndexOf(' ');
			string command = space < 0 ? line : line.Substring(0, space);
			string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
			try
			{
				if (command == "quit")
					break;
				else if (command == "tap")
				{
					if (!Screen.Tap(arg))
						Console.WriteLine("not shown: " + arg);
				}
				else if (command == "wait")
					EngineHost.Run(float.Parse(arg, CultureInfo.InvariantCulture));
				else if (command == "show")
					Console.Write(Screen.Show(arg));
				else if (command == "server")
					MultiplayerNetwork.Feed(arg);
				else if (command != "")
					Console.WriteLine("commands: tap PATH, wait SECONDS, show [PATH], server JSON, quit");
			}
			catch (Exception e)
			{
				// A failing command prints its message and the loop carries on with the next line.
				Console.WriteLine("error: " + e.Message);
			}
		}
	}
}
