// Console host: builds scene 0 (or the scene given), then runs the commands read from standard input.
using System;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Scenes.Register();
		Host.LoadLevel(args.Length > 0 ? int.Parse(args[0]) : 0);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			try { Commands.Run(line, Console.Out); }
			catch (Exception e) { Console.Error.WriteLine("error: " + e); }
		}
	}
}
