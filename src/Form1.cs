/*
 * Presents a list of browser choices plus a free-form name and path, and on confirmation writes
 * registry values that make the chosen executable handle web links, then exits. menuChange_Click
 * validates and confirms, turns the checked radio button into a display name, an executable path
 * and a default-browser command, and passes them to setDefaultBrowser. setDefaultBrowser writes
 * each value through TRegistry.WriteProfileString and reads the radio buttons again to decide
 * which extra keys to write.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace rowChan {
	/// <summary>
	/// Form1 の概要の説明です。
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.RadioButton radioButton1;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuChange;
		private System.Windows.Forms.MenuItem menuCancel;
		private System.Windows.Forms.RadioButton radioButton2;
		private System.Windows.Forms.RadioButton radioButton3;
		private System.Windows.Forms.RadioButton radioButton4;
		private System.Windows.Forms.RadioButton radioButton5;
		private System.Windows.Forms.RadioButton radioButton6;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.RadioButton radioButton7;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Device paths of the preset browsers; each pairs with a *_NAME display string below and
		/// is quoted and followed by %1 when written as a command.
		/// </summary>
		static string IE_MOBILE = "\\Windows\\iexplore.exe";
		static string OPERA10_MOBILE = "\\Program Files\\Opera Mobile 10\\Opera10-armv4i.exe";
		static string OPERA_MINI5 = "\\Program Files\\Opera Mini 5\\OperaMini5-WM-armv4i.exe";
		static string IRIS_BROWSER = "\\Program Files\\Iris Browser\\IrisBrowser.exe";
		static string OPERA95_03 = "\\Windows\\OperaL.exe";
		static string NETFRONT4 = "\\Program Files\\NetFront Browser v4.0 Cpt\\NFBrowser.exe";
		static string IE_MOBILE_NAME = "Internet Explorer";
		static string OPERA10_MOBILE_NAME = "Opera 10 Mobile";
		static string OPERA_MINI5_NAME = "Opera Mini 5";
		static string IRIS_BROWSER_NAME = "Iris Browser";
		static string OPERA95_03_NAME = "Opera 9.5 for Willcom 03";
		static string NETFRONT4_NAME = "NetFront Browser v4.0";
	
		public Form1() {
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
	}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing ) {
			base.Dispose( disposing );
		}
		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuChange = new System.Windows.Forms.MenuItem();
			this.menuCancel = new System.Windows.Forms.MenuItem();
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.radioButton3 = new System.Windows.Forms.RadioButton();
			this.radioButton4 = new System.Windows.Forms.RadioButton();
			this.radioButton5 = new System.Windows.Forms.RadioButton();
			this.radioButton6 = new System.Windows.Forms.RadioButton();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.radioButton7 = new System.Windows.Forms.RadioButton();
			this.label3 = new System.Windows.Forms.Label();
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.Add(this.menuChange);
			this.mainMenu.MenuItems.Add(this.menuCancel);
			// 
			// menuChange
			// 
			this.menuChange.Text = "変更";
			this.menuChange.Click += new System.EventHandler(this.menuChange_Click);
			// 
			// menuCancel
			// 
			this.menuCancel.Text = "キャンセル";
			this.menuCancel.Click += new System.EventHandler(this.menuCancel_Click);
			// 
			// radioButton1
			// 
			this.radioButton1.Location = new System.Drawing.Point(24, 24);
			this.radioButton1.Text = "IE Mobile";
			// 
			// radioButton2
			// 
			this.radioButton2.Location = new System.Drawing.Point(24, 48);
			this.radioButton2.Size = new System.Drawing.Size(112, 20);
			this.radioButton2.Text = "Opera Mobile 10.";
			// 
			// radioButton3
			// 
			this.radioButton3.Enabled = false;
			this.radioButton3.Location = new System.Drawing.Point(24, 72);
			this.radioButton3.Text = "Opera Mini 5";
			// 
			// radioButton4
			// 
			this.radioButton4.Location = new System.Drawing.Point(24, 96);
			this.radioButton4.Text = "Iris Browser";
			// 
			// radioButton5
			// 
			this.radioButton5.Location = new System.Drawing.Point(24, 120);
			this.radioButton5.Size = new System.Drawing.Size(144, 20);
			this.radioButton5.Text = "NetFront browser v4.0";
			// 
			// radioButton6
			// 
			this.radioButton6.Location = new System.Drawing.Point(24, 144);
			this.radioButton6.Size = new System.Drawing.Size(192, 20);
			this.radioButton6.Text = "Opera Mobile 9.5 for Willcom 03";
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(48, 192);
			this.textBox1.Size = new System.Drawing.Size(176, 19);
			this.textBox1.Text = "textBox1";
			// 
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(48, 216);
			this.textBox2.Size = new System.Drawing.Size(176, 19);
			this.textBox2.Text = "textBox2";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 192);
			this.label1.Size = new System.Drawing.Size(32, 16);
			this.label1.Text = "名前";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 216);
			this.label2.Size = new System.Drawing.Size(32, 20);
			this.label2.Text = "パス";
			// 
			// radioButton7
			// 
			this.radioButton7.Location = new System.Drawing.Point(24, 168);
			this.radioButton7.Size = new System.Drawing.Size(120, 20);
			this.radioButton7.Text = "その他のブラウザ";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 8);
			this.label3.Size = new System.Drawing.Size(208, 16);
			this.label3.Text = "デフォルトブラウザを選択してください";
			// 
			// Form1
			// 
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBox2);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.radioButton7);
			this.Controls.Add(this.radioButton6);
			this.Controls.Add(this.radioButton5);
			this.Controls.Add(this.radioButton4);
			this.Controls.Add(this.radioButton3);
			this.Controls.Add(this.radioButton2);
			this.Controls.Add(this.radioButton1);
			this.Menu = this.mainMenu;
			this.Text = "Default Browser Changer";
			this.Load += new System.EventHandler(this.Form1_Load);

		}
		#endregion

		/// <summary>
		/// このアプリケーションのメイン エントリ ポイントです。
		/// </summary>
		static void Main() {
			Application.Run(new Form1());
		}

		/// <summary>
		/// Leaves without touching the registry.
		/// </summary>
		private void menuCancel_Click(object sender, System.EventArgs e) {
			Application.Exit();
		}

		/// <summary>
		/// Only the free-form choice needs its text boxes checked; an empty name or path stops
		/// before the confirmation dialog, and a No answer also returns with nothing written.
		/// </summary>
		private void menuChange_Click(object sender, System.EventArgs e) {
			// その他を選択
			if( radioButton7.Checked == true ){
				if( textBox1.Text.Equals("") ){
					MessageBox.Show("ブラウザ名を指定してください。","エラー",MessageBoxButtons.OK,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button1);
					return;
				}
				if( textBox2.Text.Equals("") ){
					MessageBox.Show("ブラウザのパスを指定してください。","エラー",MessageBoxButtons.OK,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button1);
					return;
				}
			}
			
			DialogResult result = MessageBox.Show(	"デフォルトブラウザを変更します。\nよろしいですか?",
													"確認",
													MessageBoxButtons.YesNo,
													MessageBoxIcon.Question,
													MessageBoxDefaultButton.Button1);
			if( result == DialogResult.No ){
				return;
			}
			
			// Each branch sets all three values; defPath is the :DEFBROWSER command, which for IE
			// Mobile is the fixed token :MSPIE rather than a quoted path, e.g. radioButton4 gives
			// "\Program Files\Iris Browser\IrisBrowser.exe" %1.
			string path, name, defPath;
			if( radioButton1.Checked ){
				path = IE_MOBILE;
				name = IE_MOBILE_NAME;
				defPath = ":MSPIE";
			}else if( radioButton2.Checked ){
				path = OPERA10_MOBILE;
				name = OPERA10_MOBILE_NAME;
				defPath = "\"" + path + "\" %1";
			}else if( radioButton3.Checked ){
				path = OPERA_MINI5;
				name = OPERA_MINI5_NAME;
				defPath = "\"" + path + "\" %1";
			}else if( radioButton4.Checked ){
				path = IRIS_BROWSER;
				name = IRIS_BROWSER_NAME;
				defPath = "\"" + path + "\" %1";
			}else if( radioButton5.Checked ){
				path = NETFRONT4;
				name = NETFRONT4_NAME;
				defPath = "\"" + path + "\" %1";
			}else if( radioButton6.Checked ){
				path = OPERA95_03;
				name = OPERA95_03_NAME;
				defPath = "\"" + path + "\" %1";
			}else if( radioButton7.Checked ){
				path = textBox2.Text;
				name = textBox1.Text;
				defPath = "\"" + path + "\" %1";
			}else{
				// Reached only when none of the seven buttons is checked.
				MessageBox.Show("ブラウザを指定してください。","エラー",MessageBoxButtons.OK,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button1);
				return;
			}
			
			setDefaultBrowser(name, path, defPath);
			
			// The form closes after one change; the boolean results of WriteProfileString are not
			// read here.
			Application.Exit();
		}
		
		/// <summary>
		/// Writes the http and https open commands and the two :DEFBROWSER entries (name under "0",
		/// command under "1") for every choice, then, except for IE Mobile and the free-form
		/// choice, also points wmlfile and htmlfile at the browser. urlfile is rewritten only for
		/// Iris Browser, with a -u switch.
		/// </summary>
		private void setDefaultBrowser(string name ,string path, string defPath)
		{
			// Placed before the %1 placeholder in the wmlfile and htmlfile commands.
			string	opt = "file://";

			// The http and https commands always use the quoted path, even for IE Mobile, whose
			// defPath is :MSPIE.
			TRegistry.WriteProfileString(TRegistry.HKCR,"http\\Shell\\Open\\Command", "", "\"" + path + "\" %1");
			TRegistry.WriteProfileString(TRegistry.HKCR,"https\\Shell\\Open\\Command", "", "\"" + path + "\" %1");
			TRegistry.WriteProfileString(TRegistry.HKLM,"Software\\Microsoft\\Shell\\Rai\\:DEFBROWSER", "0", name);
			TRegistry.WriteProfileString(TRegistry.HKLM,"Software\\Microsoft\\Shell\\Rai\\:DEFBROWSER","1", defPath);
			
			if( radioButton1.Checked ){
				// IEだったらここで終了
				return;
			}
			if( radioButton7.Checked ){
				// その他だったらここで終了
				return;
			}
			
			TRegistry.WriteProfileString(TRegistry.HKCR, "wmlfile\\Shell\\Open\\Command", "", "\"" + path + "\" " + opt + "%1");
			if( radioButton4.Checked ){
				TRegistry.WriteProfileString(TRegistry.HKCR,"urlfile\\Shell\\Open\\Command","", "\"" + path + "\" -u %1");
			}
			TRegistry.WriteProfileString(TRegistry.HKCR,"htmlfile\\Shell\\Open\\Command","", "\"" + path + "\" " + opt + "%1");
		}

		/// <summary>
		/// Starts with IE Mobile selected and both text boxes empty, replacing the designer texts,
		/// so the empty-text checks in menuChange_Click apply until the user types.
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e) {
			radioButton1.Checked = true;
			textBox1.Text = "";
			textBox2.Text = "";
		}
	}
}
