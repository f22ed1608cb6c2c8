/*
 * Prints the contents of one or more text files to the console, optionally with line numbers and a
 * per-file line limit. Main walks the arguments in one pass. GetSwitch turns "/x", "-x" and "--x"
 * forms into canonical option names, while existing file paths are collected in order and syntax
 * errors are gathered into one message. Only when no error was found does Main show version and/or
 * help, or else hand the collected paths to ShowFiles. The static isDebug flag is shared by all
 * methods and sends progress messages through DispDebug, and helper exceptions are rewrapped with
 * the method name appended and reported by Main's catch with exit code 1.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.IO;

namespace cyrabex
{
	internal static class Module1
	{
		/// <summary>
		/// Set only while arguments are being parsed, so debug output from GetSwitch and file
		/// registration covers only the arguments that follow /debug.
		/// </summary>
		private static bool isDebug = false;
		/// <summary>
		/// strParamTmp holds a switch that still awaits its value. When GetSwitch reports that a
		/// value is needed, the loop continues, and the next argument is taken as that value
		/// without being tested as a switch or file. Switches without a value are handled in the
		/// same iteration.
		/// </summary>
		[STAThread]
		public static void Main(string[] strArgs)
		{
			int intMaxLineNumber = 0;
			bool blnHelp = false;
			bool blnDispLineNumber = false;
			bool blnVersion = false;
			bool blnForce = false;
			string strParamError = "";
			string[] strFileNames = null;
			string strParamTmp = null;
			bool blnNeedParam = false;
			try
			{
				foreach (string strParam in strArgs)
				{
					if (strParamTmp == null)
					{
						// A non-switch argument returns null and falls through to the file check
						// below; an unrecognized switch such as "/x" also returns null and is then
						// tested as a path.
						strParamTmp = GetSwitch(strParam, ref blnNeedParam);
						if (strParamTmp != null & blnNeedParam)
						{
							continue;
						}
					}
					if (strParamTmp != null)
					{
						if (Operators.CompareString(strParamTmp, "debug", false) == 0)
						{
							isDebug = true;
						}
						if (Operators.CompareString(strParamTmp, "binary", false) == 0)
						{
							blnForce = true;
						}
						if (Operators.CompareString(strParamTmp, "help", false) == 0)
						{
							blnHelp = true;
						}
						if (Operators.CompareString(strParamTmp, "number", false) == 0)
						{
							blnDispLineNumber = true;
						}
						if (Operators.CompareString(strParamTmp, "maxlines", false) == 0)
						{
							// strParam here is the argument that follows the maxlines switch.
							if (!Versioned.IsNumeric(strParam))
							{
								strParamError += "\r\n最大表示行数は数値で指定して下さい。";
							}
							else
							{
								// Val is followed by Math.Round, so "10" gives 10 and "2.5" rounds
								// to 2. The checked cast throws OverflowException for values
								// beyond int range, which the catch below reports with exit code
								// 1.
								intMaxLineNumber = checked((int)Math.Round(Conversion.Val(strParam)));
								if (intMaxLineNumber <= 0)
								{
									strParamError = strParamError + "\r\n最大表示行数(" + Convert.ToString(intMaxLineNumber) + ")が不正です。";
								}
							}
						}
						if (Operators.CompareString(strParamTmp, "version", false) == 0)
						{
							blnVersion = true;
						}
						// Reset so that the next argument is parsed as a fresh switch or file.
						strParamTmp = null;
					}
					else if (File.Exists(strParam))
					{
						if (strFileNames == null)
						{
							strFileNames = new string[1];
						}
						else
						{
							// Grows the array by one and keeps its entries: with two paths UBound
							// is 1, so the new array has length 3 and the next line writes index
							// 2. Files keep their command-line order.
							strFileNames = (string[])Utils.CopyArray(strFileNames, new string[Information.UBound(strFileNames, 1) + 1 + 1]);
						}
						strFileNames[Information.UBound(strFileNames, 1)] = strParam;
						if (isDebug)
						{
							DispDebug("ファイル'" + strParam + "'を表示候補として登録します。");
						}
					}
					else
					{
						// Each error starts with CRLF so that the output step can turn every
						// message into its own bulleted line.
						strParamError = strParamError + "\r\n" + "パラメータ(" + strParam.Trim() + ")が不明かファイルが存在しません。";
					}
				}
				// A value switch was the last argument, so its value never arrived.
				if (strParamTmp != null)
				{
					strParamError += "\r\n引数が不足しています。";
				}
				if (strParamError.Length > 0)
				{
					Console.WriteLine("コマンドの構文が間違っています。構文は /? で確認して下さい。");
					// For example, errors "\r\nA\r\nB" print as an empty line followed by "・A" and
					// "・B" on separate lines.
					Console.WriteLine(strParamError.Replace("\r\n", "\r\n" + "・"));
				}
				else
				{
					// Version and help can both be shown; files are displayed only when neither
					// was requested.
					if (blnVersion)
					{
						ShowVersion();
					}
					if (blnHelp)
					{
						ShowHelp();
					}
					if (!blnHelp & !blnVersion)
					{
						ShowFiles(strFileNames, blnDispLineNumber, intMaxLineNumber, blnForce);
					}
				}
			}
			catch (Exception exp)
			{
				ProjectData.SetProjectError(exp);
				// Exceptions from GetSwitch or ShowFiles arrive here with their method tag
				// appended, and only the message is written to standard error.
				Console.Error.WriteLine(exp.Message);
				Environment.ExitCode = 1;
				ProjectData.ClearProjectError();
			}
		}

		/// <summary>デバッグログを出力（コンソールのみ）</summary>
		/// <param name="strMessage">出力するメッセージ</param>
		public static void DispDebug(string strMessage)
		{
			// Writes to standard output, so debug lines interleave with the file contents.
			Console.WriteLine("[debug]" + "\t" + strMessage);
		}

		/// <summary>パラメータからオプションを取得します。</summary>
		public static string GetSwitch(string strParam, ref bool IsNeedParam)
		{
			string strRtn;
			string strSwitchName = "";
			try
			{
				strRtn = null;

				// Lowercasing makes switch names case-insensitive, so "/Number" and "/NUMBER" both
				// match "number".
				strParam = strParam.ToLower();
				IsNeedParam = false;
				if (isDebug)
				{
					DispDebug("'" + strParam + "'を評価します。");
				}
				if (strParam.Length <= 0)
				{
					if (isDebug)
					{
						DispDebug("長さがゼロです。評価を終了します。");
					}
					return null;
				}
				// A switch must start with "/" or "-"; any other argument leaves strSwitchName empty.
				if (Operators.CompareString(strParam.Substring(0, 1), "/", false) == 0 | Operators.CompareString(strParam.Substring(0, 1), "-", false) == 0)
				{
					// "/n" and "-n" both give "n", and "--number" is stripped again to "number". A
					// lone "/" or "--" leaves an empty name and is rejected below.
					strSwitchName = strParam.Substring(1);
					if (strParam.Length > 1)
					{
						if (Operators.CompareString(strParam.Substring(0, 2), "--", false) == 0)
						{
							strSwitchName = strParam.Substring(2);
							if (isDebug)
							{
								DispDebug("--で始まるオプションです。");
							}
						}
					}
					else
					{
						if (isDebug)
						{
							DispDebug("/または-で始まるオプションです。");
						}
					}
				}
				else
				{
					if (isDebug)
					{
						DispDebug("/または-で始まっていません。");
					}
				}
				if (Operators.CompareString(strSwitchName, "", false) == 0)
				{
					if (isDebug)
					{
						DispDebug("オプションとして評価出来ませんでした。");
					}
					return null;
				}
				else
				{
					// Maps each accepted alias to one canonical name used by Main. A name matching
					// none of them leaves strRtn null, which is returned the same way as a
					// non-switch.
					if (Operators.CompareString(strSwitchName, "b", false) == 0)
					{
						strRtn = "binary";
					}
					if (Operators.CompareString(strSwitchName, "binary", false) == 0)
					{
						strRtn = "binary";
					}
					if (Operators.CompareString(strSwitchName, "d", false) == 0)
					{
						strRtn = "debug";
					}
					if (Operators.CompareString(strSwitchName, "debug", false) == 0)
					{
						strRtn = "debug";
					}
					if (Operators.CompareString(strSwitchName, "?", false) == 0)
					{
						strRtn = "help";
					}
					if (Operators.CompareString(strSwitchName, "h", false) == 0)
					{
						strRtn = "help";
					}
					if (Operators.CompareString(strSwitchName, "help", false) == 0)
					{
						strRtn = "help";
					}
					if (Operators.CompareString(strSwitchName, "n", false) == 0)
					{
						strRtn = "number";
					}
					if (Operators.CompareString(strSwitchName, "number", false) == 0)
					{
						strRtn = "number";
					}
					if (Operators.CompareString(strSwitchName, "m", false) == 0)
					{
						strRtn = "maxlines";
					}
					if (Operators.CompareString(strSwitchName, "maxlines", false) == 0)
					{
						strRtn = "maxlines";
					}
					if (Operators.CompareString(strSwitchName, "maxlinenumber", false) == 0)
					{
						strRtn = "maxlines";
					}
					if (Operators.CompareString(strSwitchName, "head", false) == 0)
					{
						strRtn = "maxlines";
					}
					if (Operators.CompareString(strSwitchName, "v", false) == 0)
					{
						strRtn = "version";
					}
					if (Operators.CompareString(strSwitchName, "version", false) == 0)
					{
						strRtn = "version";
					}
					// Only maxlines takes a following value; every other option leaves IsNeedParam
					// false.
					if (Operators.CompareString(strRtn, "binary", false) == 0)
					{
						IsNeedParam = false;
					}
					if (Operators.CompareString(strRtn, "debug", false) == 0)
					{
						IsNeedParam = false;
					}
					if (Operators.CompareString(strRtn, "help", false) == 0)
					{
						IsNeedParam = false;
					}
					if (Operators.CompareString(strRtn, "number", false) == 0)
					{
						IsNeedParam = false;
					}
					if (Operators.CompareString(strRtn, "maxlines", false) == 0)
					{
						IsNeedParam = true;
					}
					if (Operators.CompareString(strRtn, "version", false) == 0)
					{
						IsNeedParam = false;
					}
					if (isDebug)
					{
						DispDebug("オプションは'" + strRtn + "'です。第２引数の必須区分は'" + Convert.ToString(IsNeedParam) + "'です。評価を終了します。");
					}
					return strRtn;
				}
			}
			catch (Exception exp)
			{
				ProjectData.SetProjectError(exp);
				// Rewraps the message with " @ GetSwitch" on a new line so that Main's output
				// shows where the failure arose.
				throw new Exception(exp.Message + "\r\n" + " @ GetSwitch");
			}
		}

		/// <summary>バージョン情報を出力します（コンソールのみ）</summary>
		public static void ShowVersion()
		{
			Console.WriteLine("cyrabex [Version 1.00]");
			Console.WriteLine("Copyright (c) 2012 Sample Works. All right reserved.");
			Console.WriteLine("");
		}

		/// <summary>ヘルプを出力します（コンソールのみ）</summary>
		public static void ShowHelp()
		{
			// GetSwitch also accepts /binary, /debug and alternate forms such as -n, --number and
			// /head.
			Console.WriteLine("指定したファイルの内容を表示します。");
			Console.WriteLine("");
			Console.WriteLine("cyrabex [/Number] [/Maxlines nnn] ファイル名 [ファイル名...]");
			Console.WriteLine("cyrabex [/Version] [/Help]");
			Console.WriteLine("");
			Console.WriteLine("ファイル名  内容を表示するファイルを指定します。");
			Console.WriteLine("/Number     行番号を出力します。");
			Console.WriteLine("/Maxlines   最大表示行数を指定します。");
			Console.WriteLine("/Version    バージョン情報を表示します。");
			Console.WriteLine("/Help       ヘルプを表示します。");
			Console.WriteLine("");
			Console.WriteLine("複数ファイルを同時に指定した場合は記述順に表示します。");
			Console.WriteLine("また行番号は各ファイル毎にリセットされます。");
			Console.WriteLine("");
		}

		/// <summary>ファイルを表示します</summary>
		/// <param name="strFileNames">表示するファイル名(配列)</param>
		/// <param name="isDispLineNumber">連番の付与区分</param>
		/// <param name="intMaxLineNumber">最大行数(ゼロ以下は無制限)</param>
		public static void ShowFiles(string[] strFileNames, bool isDispLineNumber, int intMaxLineNumber, bool isForce)
		{
			string strUnReadLine = "";
			int intFileNumber = 0;
			int i = 0;
			StreamReader fiSource = null;
			try
			{
				// No file arguments means nothing is printed, for instance when only switches like
				// /number were given.
				if (strFileNames == null)
				{
					if (isDebug)
					{
						DispDebug("入力ファイルが指定されていません。");
					}
					return;
				}
				if (isDebug)
				{
					DispDebug("ファイル表示処理を開始します。ファイル数は" + Convert.ToString(Information.UBound(strFileNames, 1) + 1) + "です。");
					if (isDispLineNumber)
					{
						DispDebug("行番号を表示します。");
					}
					if (intMaxLineNumber > 0)
					{
						DispDebug("最大表示行数は'" + Convert.ToString(intMaxLineNumber) + "'です。");
					}
					if (isForce)
					{
						DispDebug("強制表示モードです。");
					}
				}
				intFileNumber = 0;
				fiSource = null;
				i = 0;
				strUnReadLine = "";
				foreach (string strFileName in strFileNames)
				{
					intFileNumber += 1;
					if (isDebug)
					{
						DispDebug(Convert.ToString(intFileNumber) + "番目のファイル'" + strFileName + "'を表示します。");
					}
					try
					{
						// A file that cannot be opened stops the whole run, so later files in the
						// list are not shown.
						fiSource = new StreamReader(strFileName);
					}
					catch (Exception exp)
					{
						ProjectData.SetProjectError(exp);
						Console.WriteLine("ファイル[" + strFileName + "]を開けません。終了します。");
						ProjectData.ClearProjectError();
						return;
					}
					// Line numbers and the max-line count restart for each file.
					i = 0;
					while (!(fiSource.EndOfStream))
					{
						strUnReadLine = fiSource.ReadLine();
						// A NUL character in any line is taken as a sign of binary content and
						// ends all output unless /binary was given.
						if (!isForce & strUnReadLine.IndexOf('\0') >= 0)
						{
							Console.WriteLine("対象ファイルはバイナリファイルの可能性があるため処理を終了します。");
							return;
						}
						i += 1;
						if (isDispLineNumber)
						{
							Console.Write(Convert.ToString(i) + "\t");
						}
						Console.WriteLine(strUnReadLine);
						if (isDebug & i % 1000 == 0)
						{
							DispDebug(Convert.ToString(i) + "行目の表示をしました。");
						}
						if (intMaxLineNumber > 0 & intMaxLineNumber <= i)
						{
							//最大表示行数に到達
							if (isDebug)
							{
								DispDebug("最大表示行数に到達したためファイルを閉じます。");
							}
							break;
						}
					}
					// Closed as each file finishes, so only one reader is open at a time.
					fiSource.Close();
				}
			}
			catch (Exception exp)
			{
				ProjectData.SetProjectError(exp);
				// Rewraps the message the same way as GetSwitch, tagged " @ ShowFiles".
				throw new Exception(exp.Message + "\r\n" + " @ ShowFiles");
			}
			finally
			{
				// Closes the reader left open by a binary stop or a failed read.
				if (fiSource != null)
				{
					fiSource.Close();
				}
			}
		}
	}
}
