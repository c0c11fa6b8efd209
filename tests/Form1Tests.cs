/*
 * Tests the Windows Forms program by starting it through its Main and pointing COREDLL_REGISTRY at
 * a fresh temp file, so each registry write can be read back as a line of that file. Run drives
 * the message loop with three timers: one acts on the main form, one answers every new dialog and
 * records its caption and text, and one ends a run that never finishes. Tests run one at a time
 * because they share the process environment and Application.OpenForms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace rowChan.Tests {
	public class Form1Tests {
		/// <summary>
		/// The quoted path as it appears at the start of each written command.
		/// </summary>
		const string IRIS = "\"\\Program Files\\Iris Browser\\IrisBrowser.exe\"";
		/// <summary>
		/// Expected lines have the form key, tab, value name, tab, data; an empty value name gives
		/// two tabs in a row.
		/// </summary>
		const string DEFBROWSER = "HKLM\\Software\\Microsoft\\Shell\\Rai\\:DEFBROWSER\t";
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own empty file and
		/// Lines() returns nothing until the program writes.
		/// </summary>
		readonly string registry = Path.GetTempFileName();
		// Caption and text of each dialog that the program opened, in order.
		readonly List<string> dialogs = new List<string>();

		public Form1Tests() {
			// Set before Run so the program reads it when Main starts.
			Environment.SetEnvironmentVariable("COREDLL_REGISTRY", registry);
		}

		// Starts the program through its Main; once its window is up, act runs on it, and each
		// dialog is answered with the next of answers. Fails unless the program ends by itself.
		void Run(Action<Form1> act, params DialogResult[] answers) {
			Exception error = null;
			bool hung = false;
			// The Forms timers tick on the UI thread only once Main has started the message loop.
			var start = new Timer { Interval = 100 };
			var answer = new Timer { Interval = 100 };
			var watchdog = new Timer { Interval = 20000 };
			start.Tick += (s, e) => {
				start.Stop();
				try {
					act(Application.OpenForms.OfType<Form1>().Single());
				} catch( Exception ex ){
					// Kept and rethrown after Main returns, because a throw inside a tick would
					// not reach the test.
					error = ex;
					Application.Exit();
				}
			};
			answer.Tick += (s, e) => {
				// Copied first, because answering a dialog can close it and change OpenForms
				// during the loop.
				foreach( Form dialog in new List<Form>(Application.OpenForms.Cast<Form>()) ){
					// Dialogs that already have an answer are skipped, so each one is recorded and
					// counted once.
					if( dialog is Form1 || dialog.DialogResult != DialogResult.None ){
						continue;
					}
					// Null when the dialog has no such field, and then only the caption is
					// recorded.
					var text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
					dialogs.Add(dialog.Text + ": " + text?.GetValue(dialog));
					// With two answers, the second dialog (Count 2) gets answers[1] and a third
					// gets Cancel.
					dialog.DialogResult = dialogs.Count <= answers.Length ? answers[dialogs.Count - 1] : DialogResult.Cancel;
				}
			};
			watchdog.Tick += (s, e) => {
				hung = true;
				Application.Exit();
			};
			start.Start();
			answer.Start();
			watchdog.Start();
			// Blocks until the message loop ends through the program, act's error or the watchdog.
			typeof(Form1).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			answer.Dispose();
			watchdog.Dispose();
			if( error != null ){
				throw error;
			}
			Assert.False(hung, "the program did not end");
		}

		static Control Find(Form1 form, string text) {
			return form.Controls.Cast<Control>().Single(c => c.Text == text);
		}

		// The text box beside a label, on its line.
		static TextBox Box(Form1 form, string label) {
			// The box is matched by having the same Top as its label.
			return form.Controls.OfType<TextBox>().Single(box => box.Top == Find(form, label).Top);
		}

		static void Click(Form1 form, string menu) {
			form.Menu.MenuItems.Cast<MenuItem>().Single(item => item.Text == menu).PerformClick();
		}

		string[] Lines() {
			return File.ReadAllLines(registry);
		}

		[Fact]
		public void StartShowsTheFirstOptionCheckedAndTheBoxesEmpty() {
			Run(form => {
				Assert.Equal("Default Browser Changer", form.Text);
				Assert.True(((RadioButton)Find(form, "IE Mobile")).Checked);
				Assert.Equal("", Box(form, "名前").Text);
				Assert.Equal("", Box(form, "パス").Text);
				Assert.False(Find(form, "Opera Mini 5").Enabled);
				form.Close();
			});
		}

		[Fact]
		public void CancelEndsTheProgram() {
			// Cancel ends the program without any dialog.
			Run(form => Click(form, "キャンセル"));
			Assert.Empty(dialogs);
		}

		[Fact]
		public void ChangeToAPresetBrowserWritesItsCommandsAndFileAssociations() {
			Run(form => {
				((RadioButton)Find(form, "Iris Browser")).Checked = true;
				Click(form, "変更");
			}, DialogResult.Yes);
			Assert.Equal(new[] { "確認: デフォルトブラウザを変更します。\nよろしいですか?" }, dialogs);
			Assert.Equal(new[] {
				"HKCR\\http\\Shell\\Open\\Command\t\t" + IRIS + " %1",
				"HKCR\\https\\Shell\\Open\\Command\t\t" + IRIS + " %1",
				DEFBROWSER + "0\tIris Browser",
				DEFBROWSER + "1\t" + IRIS + " %1",
				"HKCR\\wmlfile\\Shell\\Open\\Command\t\t" + IRIS + " file://%1",
				"HKCR\\urlfile\\Shell\\Open\\Command\t\t" + IRIS + " -u %1",
				"HKCR\\htmlfile\\Shell\\Open\\Command\t\t" + IRIS + " file://%1",
			}, Lines());
		}

		[Fact]
		public void ChangeToIEMobileRecordsMSPIEAndNoFileAssociations() {
			// IE Mobile is checked at start, so no option is set here.
			Run(form => Click(form, "変更"), DialogResult.Yes);
			Assert.Equal(new[] {
				"HKCR\\http\\Shell\\Open\\Command\t\t\"\\Windows\\iexplore.exe\" %1",
				"HKCR\\https\\Shell\\Open\\Command\t\t\"\\Windows\\iexplore.exe\" %1",
				DEFBROWSER + "0\tInternet Explorer",
				DEFBROWSER + "1\t:MSPIE",
			}, Lines());
		}

		[Fact]
		public void AnsweringNoWritesNothingAndKeepsTheWindowOpen() {
			Run(form => {
				Click(form, "変更");
				// After No the window stays open, so act must close it or the watchdog fails the
				// test.
				Assert.Contains(form, Application.OpenForms.Cast<Form>());
				form.Close();
			}, DialogResult.No);
			Assert.Single(dialogs);
			Assert.Empty(Lines());
		}

		[Fact]
		public void OtherBrowserNeedsANameAndWritesOnlyItsCommands() {
			Run(form => {
				((RadioButton)Find(form, "その他のブラウザ")).Checked = true;
				Box(form, "パス").Text = "\\Program Files\\ブラウザ\\b.exe";
				// With no name, an error dialog (answered OK) appears and nothing is written.
				Click(form, "変更");
				Assert.Empty(Lines());
				Box(form, "名前").Text = "ブラウザ";
				Click(form, "変更");
			}, DialogResult.OK, DialogResult.Yes);
			Assert.Equal("エラー: ブラウザ名を指定してください。", dialogs[0]);
			Assert.Equal(new[] {
				"HKCR\\http\\Shell\\Open\\Command\t\t\"\\Program Files\\ブラウザ\\b.exe\" %1",
				"HKCR\\https\\Shell\\Open\\Command\t\t\"\\Program Files\\ブラウザ\\b.exe\" %1",
				DEFBROWSER + "0\tブラウザ",
				DEFBROWSER + "1\t\"\\Program Files\\ブラウザ\\b.exe\" %1",
			}, Lines());
		}

		[Fact]
		public void WriteProfileStringFailsForAnUnknownRootKey() {
			// A root handle of 1 is refused: the call returns false and the file stays empty.
			Assert.False(TRegistry.WriteProfileString((nuint)1, "http\\Shell\\Open\\Command", "", "x"));
			Assert.Empty(Lines());
		}
	}
}
