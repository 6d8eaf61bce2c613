using System;
using Ralvanex.NextScreen.NextScreenAuthor;

// Prints the media type and screen type of each file name given on the command line.
static class Program
{
	static void Main(string[] args)
	{
		foreach (string name in args)
		{
			Console.WriteLine("{0}\t{1}/{2}", name, NvExtension.GetMediaType(name), NvExtension.GetScreenType(name));
		}
	}
}
