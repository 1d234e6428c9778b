// Stand-in for the programs the menu starts and for the desktop's opener of URLs and documents.
// Installed under each of their names; it appends one line "<its name> <arguments>" to
// standins.log in the current folder (or to the file that FORTIUS_STANDIN_LOG names) and exits.
using System;
using System.IO;
using System.Reflection;

public static class Recorder
{
	public static int Main(string[] args)
	{
		string name = Path.GetFileName(Assembly.GetEntryAssembly().Location);
		string log = Environment.GetEnvironmentVariable("FORTIUS_STANDIN_LOG");
		if (string.IsNullOrEmpty(log))
			log = "standins.log";
		File.AppendAllText(log, name + " " + string.Join(" ", args) + Environment.NewLine);
		return 0;
	}
}
