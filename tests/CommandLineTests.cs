/*
 * Runs the cyrabex program end to end and checks its exact output. Each test writes small text
 * files into a fresh temp directory, then launches the executable through mono with every argument
 * quoted. Run returns stdout with normalized line breaks, and stores stderr and the exit code in
 * static fields. Those fields are overwritten on every call, so a test must read them right after
 * the Run that set them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace cyrabex.Tests
{
	/// <summary>Runs the built cyrabex.exe under mono as a user would, on files that each test writes.</summary>
	public class CommandLineTests
	{
		private const string strSyntaxError = "コマンドの構文が間違っています。構文は /? で確認して下さい。\n\n";
		/// <summary>
		/// The GUID gives each test instance its own directory; xUnit builds a new instance per
		/// test, so files never collide.
		/// </summary>
		private readonly string strDir = Path.Combine(Path.GetTempPath(), "cyrabex-tests-" + Guid.NewGuid().ToString("N"));
		private readonly string strFileA;
		private readonly string strFileB;
		/// <summary>
		/// Static and shared: every Run overwrites both fields.
		/// </summary>
		private static int intExitCode;
		private static string strError;

		public CommandLineTests()
		{
			Directory.CreateDirectory(strDir);
			strFileA = WriteFile("a.txt", "a1\na2\na3\n");
			strFileB = WriteFile("b.txt", "b1\nb2\n");
		}

		private string WriteFile(string strName, string strContent)
		{
			string strPath = Path.Combine(strDir, strName);
			File.WriteAllText(strPath, strContent);
			return strPath;
		}

		/// <summary>Returns stdout with line breaks as "\n".</summary>
		private static string Run(params string[] strArgs)
		{
			string strExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cyrabex.exe");
			// Quoting each argument keeps a path that contains spaces as a single argument.
			var psi = new ProcessStartInfo("mono", "\"" + strExe + "\" " + string.Join(" ", Array.ConvertAll(strArgs, s => "\"" + s + "\"")))
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				StandardOutputEncoding = Encoding.UTF8,
			};
			// A UTF-8 locale lets mono write the Japanese messages in the same encoding that
			// StandardOutputEncoding decodes.
			psi.EnvironmentVariables["LANG"] = "C.UTF-8";
			using (Process proc = Process.Start(psi))
			{
				string strOut = proc.StandardOutput.ReadToEnd();
				strError = proc.StandardError.ReadToEnd();
				// Waiting after the streams are drained makes ExitCode available.
				proc.WaitForExit();
				intExitCode = proc.ExitCode;
				// Normalizing CRLF lets every expected string use "\n" alone.
				return strOut.Replace("\r\n", "\n");
			}
		}

		[Fact]
		public void ShowsFilesInCommandLineOrder()
		{
			Assert.Equal("b1\nb2\na1\na2\na3\n", Run(strFileB, strFileA));
		}

		[Fact]
		public void NumberRestartsForEachFile()
		{
			// Numbering resets to 1 for b.txt, and a tab separates each number from its line.
			Assert.Equal("1\ta1\n2\ta2\n3\ta3\n1\tb1\n2\tb2\n", Run("/n", strFileA, strFileB));
		}

		[Fact]
		public void MaxLinesLimitsEachFile()
		{
			Assert.Equal("a1\na2\nb1\nb2\n", Run("/m", "2", strFileA, strFileB));
			Assert.Equal("a1\na2\nb1\nb2\n", Run("--head", "2", strFileA, strFileB));
			Assert.Equal(0, intExitCode);
			// A value beyond the int range throws; the error goes to stderr and the exit code shows it.
			Assert.Equal("", Run("/m", "99999999999", strFileA));
			Assert.NotEqual("", strError);
			Assert.Equal(1, intExitCode);
		}

		[Fact]
		public void NulStopsOutputUnlessForced()
		{
			string strBinary = WriteFile("bin.dat", "x1\ny\0z\nx3\n");
			// The NUL on the second line ends all output after x1, so b.txt is never shown either.
			Assert.Equal("x1\n対象ファイルはバイナリファイルの可能性があるため処理を終了します。\n", Run(strBinary, strFileB));
			Assert.Equal("x1\ny\0z\nx3\nb1\nb2\n", Run("/b", strBinary, strFileB));
		}

		[Fact]
		public void DebugTracesOnlyArgumentsAfterSwitch()
		{
			// Only arguments after /d are traced: b.txt appears in the trace and a.txt does not.
			string strOut = Run(strFileA, "/d", strFileB);
			Assert.DoesNotContain("'" + strFileA + "'を表示候補", strOut);
			Assert.Contains("[debug]\tファイル'" + strFileB + "'を表示候補として登録します。", strOut);
		}

		[Fact]
		public void VersionReplacesFileOutput()
		{
			Assert.Equal("cyrabex [Version 1.00]\nCopyright (c) 2012 Sample Works. All right reserved.\n\n", Run("/v", strFileA));
		}

		[Fact]
		public void HelpSwitchesShowHelp()
		{
			foreach (string strSwitch in new[] { "/?", "/h", "/help" })
			{
				string strOut = Run(strSwitch, strFileA);
				Assert.StartsWith("指定したファイルの内容を表示します。\n", strOut);
				Assert.DoesNotContain("a1", strOut);
			}
		}

		[Fact]
		public void ArgumentErrorsAreListedTogether()
		{
			string strMissing = Path.Combine(strDir, "missing.txt");
			// Both bad arguments are reported in argument order under a single syntax header.
			Assert.Equal(strSyntaxError + "・パラメータ(/x)が不明かファイルが存在しません。\n・パラメータ(" + strMissing + ")が不明かファイルが存在しません。\n",
				Run("/x", strFileA, strMissing));
			// A trailing /m with no value counts as too few arguments.
			Assert.Equal(strSyntaxError + "・引数が不足しています。\n", Run(strFileA, "/m"));
		}

		[Theory]
		[InlineData("x", "・最大表示行数は数値で指定して下さい。")]
		[InlineData("0", "・最大表示行数(0)が不正です。")]
		public void BadMaxLinesValueGivesOnlyItsOwnError(string strValue, string strMessage)
		{
			// The file argument adds no message of its own; only the value's error appears.
			Assert.Equal(strSyntaxError + strMessage + "\n", Run("/m", strValue, strFileA));
		}

		[Fact]
		public void SwitchPrefixesAndCaseSelectTheSameSwitch()
		{
			// Dash, double dash and slash prefixes, in any letter case, all select numbering.
			foreach (string strSwitch in new[] { "-n", "--NUMBER", "/Number" })
			{
				Assert.Equal("1\tb1\n2\tb2\n", Run(strSwitch, strFileB));
			}
		}
	}
}
