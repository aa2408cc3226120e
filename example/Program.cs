/*
 * Reads player commands from standard input and plays them through Player. Main starts the game,
 * loads the scene given as the first argument, then passes each trimmed line to Run until input
 * ends or a quit. Run dispatches on the first word and turns any failure into a printed message,
 * so play goes on. The finally stops the promo server even when loading throws.
 */
using System;
using System.Globalization;
using System.IO;

namespace Example
{
	/// <summary>
	/// `dotnet run --project example [-- SCENE]`: starts the game at SCENE (or scene 0) and plays the commands read from
	/// standard input, one a line, printing what the player would see or hear.
	/// </summary>
	public static class Program
	{
		const string Usage = "commands: wait S | tap X Y | down F X Y | move F X Y | up F | drag X1 Y1 X2 Y2 S | where NAME"
			+ " | send OBJECT METHOD [ARG] | pref KEY VALUE | pause | resume | quit";

		public static int Main(string[] args)
		{
			string dataDir = Environment.GetEnvironmentVariable("EXAMPLE_DATA")
				?? Path.Combine(AppContext.BaseDirectory, "data");
			// Subscribed before Game.Start, so reports made while starting and loading the first
			// scene reach standard output.
			UnityEngine.Host.Report += Console.WriteLine;
			Game.Start(dataDir);
			try
			{
				Player.Load(args.Length > 0 ? args[0] : null);
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					if (!Run(line.Trim()))
						break;
				}
			}
			finally
			{
				Game.Stop();
			}
			return 0;
		}

		/// <summary>Runs one command; false once the player quits.</summary>
		static bool Run(string line)
		{
			if (line.Length == 0 || line.StartsWith("#"))
				return true;
			// A null separator splits on any whitespace; RemoveEmptyEntries drops the empty words
			// that repeated spaces would give.
			var w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			try
			{
				switch (w[0])
				{
					case "wait": Player.Wait(F(w, 1)); break;
					case "tap": Player.Tap(F(w, 1), F(w, 2)); break;
					case "down": Player.Down(I(w, 1), F(w, 2), F(w, 3)); break;
					case "move": Player.Move(I(w, 1), F(w, 2), F(w, 3)); break;
					case "up": Player.Up(I(w, 1)); break;
					case "drag": Player.Drag(F(w, 1), F(w, 2), F(w, 3), F(w, 4), F(w, 5)); break;
					case "where":
						var name = Rest(w, 1);
						var p = Player.Where(name);
						Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "where {0} {1:0} {2:0}", name, p.x, p.y));
						break;
					case "send": Player.Send(Word(w, 1), Word(w, 2), w.Length > 3 ? Rest(w, 3) : null); break;
					case "pref": Player.Pref(Word(w, 1), Rest(w, 2)); break;
					case "pause": Player.Pause(); break;
					case "resume": Player.Resume(); break;
					case "quit": Player.Quit(); return false;
					default: Console.WriteLine("? " + line + " (" + Usage + ")"); break;
				}
			}
			catch (Exception e)
			{
				// A call made through reflection wraps the thrown exception; the inner exception's
				// message says what went wrong.
				if (e is System.Reflection.TargetInvocationException && e.InnerException != null)
					e = e.InnerException;
				Console.WriteLine("? " + line + ": " + e.Message);
			}
			return true;
		}

		static string Word(string[] w, int i)
		{
			if (i >= w.Length) throw new ArgumentException("missing argument " + i);
			return w[i];
		}

		static string Rest(string[] w, int i)
		{
			// Called only for its check: it throws when no word exists at i.
			Word(w, i);
			// Joins every word from i on, so a name with spaces survives: "where Main Camera"
			// gives "Main Camera".
			return string.Join(" ", w, i, w.Length - i);
		}

		static float F(string[] w, int i)
		{
			return float.Parse(Word(w, i), CultureInfo.InvariantCulture);
		}

		static int I(string[] w, int i)
		{
			return int.Parse(Word(w, i), CultureInfo.InvariantCulture);
		}
	}
}
