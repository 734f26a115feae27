using System;
using System.IO;
using Xunit;

// The program's code runs on one board stand-in and one working folder: no two tests at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ProTitration.Tests
{
	/// <summary>A fresh working folder, made the current directory as the program's start expects.</summary>
	public sealed class TestFolder : IDisposable
	{
		public readonly string Path;
		private readonly string previous = Directory.GetCurrentDirectory();

		public TestFolder()
		{
			Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ProTitration.Tests." + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path);
			Directory.SetCurrentDirectory(Path);
		}

		public void Dispose()
		{
			Directory.SetCurrentDirectory(previous);
			try { Directory.Delete(Path, true); } catch (IOException) { }
		}
	}
}
