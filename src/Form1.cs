/*
 * Main window of a desktop photo downloader. The user logs in, lists the albums of their own
 * account, a friend, a public page or a shared link, picks albums, and a background thread saves
 * each photo into one folder per album. Login goes through CRegister, whose ID and cookie text
 * fill the shared cookieContainer that every myGet request sends. Listing fetches an album count,
 * then walks the list pages and parses them with CRegister regexes into album objects kept in
 * myAlbums. Start hands the chosen albums to downloadThread; pause, resume and stop act on that
 * thread directly, and reset restores the buttons when it ends.
 */
using System;
using System.Windows.Forms;
using System.Net;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Text;
using System.Threading;
using System.Timers;
using System.Drawing;
using Microsoft.Win32;
using System.Diagnostics;

namespace PrineTra
{
    /// <summary>
    /// Fields here are shared by the UI thread and downloadThread. The download thread reads the
    /// radio buttons, userType, pauseSeconds, albumsDir and isXuChuan while it runs, and writes
    /// downErrorCount and the status label.
    /// </summary>
    public class Form1 : Form
    {
        #region 变量定义
        /// <summary>
        /// Items per listing page, used to work out page counts as count / size + 1, with pages
        /// numbered from 0. Public pages use 15 photos and 10 albums per page, album lists use 15,
        /// and shared and other albums use 20 photos.
        /// </summary>
        private const int publicPhotoEveryPageCount = 15;
        private const int publicAlbumsEveryPageCount = 10;
        private const int albumsEveryPageCount = 15;
        private const int sharePhotoEveryPageCount = 20;
        private const int photoEveryPageCount = 20;
        /// <summary>
        /// Logged-in account ID as text. Empty means nobody is logged in: listing refuses to run,
        /// and login only proceeds while it is empty.
        /// </summary>
        String ID;
        /// <summary>
        /// Set from tBFriendID when a friend's albums are listed, and used in both the profile URL
        /// and the album-list URL.
        /// </summary>
        String FriendID;
        /// <summary>
        /// Set from the same tBFriendID box when a public page is listed.
        /// </summary>
        String PubID;
        /// <summary>
        /// Download root. It is concatenated directly with album folder names, so it must end in a
        /// backslash; init and the folder dialog add one, but readInputs does not. Example:
        /// "D:\pics" with album "Trip" gives the folder "D:\picsTrip".
        /// </summary>
        String albumsDir;
        /// <summary>
        /// Albums from the last listing; null before any listing and after a failed one.
        /// </summary>
        ArrayList myAlbums;
        /// <summary>
        /// Resume mode. When true, saveNetImg skips any photo whose local file already exists.
        /// </summary>
        bool isXuChuan;
        /// <summary>
        /// Failed image saves in the current run. BeginDownLoadAlbums zeroes it and saveNetImg
        /// increments it.
        /// </summary>
        int downErrorCount = 0;
        String AdsUrl;
        /// <summary>
        /// One container for the whole session. Login adds the cookies parsed from CRegister, and
        /// each response adds its own, so later page and image requests carry them.
        /// </summary>
        CookieContainer cookieContainer;
        String email;
        String pwd;
        String location;
        Thread downloadThread;
        Thread adsThread;
        /// <summary>
        /// Seconds to wait before each photo, read from tBPauseSeconds by readInputs; 1 until the
        /// user changes it.
        /// </summary>
        int pauseSeconds;
        String RenVersion;
        /// <summary>
        /// Licence tier from CRegister. Tiers 1 to 3 are registered; 0 limits downloads to the
        /// first four photos, forces a pause of at least 1 s and skips success logging.
        /// </summary>
        int userType;
        int LienceID;

        /// <summary>
        /// Lets reset marshal itself onto the UI thread through Invoke.
        /// </summary>
        private delegate void resetDelegate();

        #endregion

        #region 窗体设计器生成的代码
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ListView ListViewalbumsnames;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.WebBrowser webBrowser1;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.GroupBox groupBoxLogin;
        private System.Windows.Forms.CheckBox checkRememberMe;
        private System.Windows.Forms.Button btnLogin;
        private System.Windows.Forms.TextBox tbEmail;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbPassword;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox tbShareURL;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Button btGetAlbumsNames;
        private System.Windows.Forms.Button btStart;
        private System.Windows.Forms.Button btPause;
        private System.Windows.Forms.Button btStop;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.RadioButton radioShare;
        private System.Windows.Forms.RadioButton radioPub;
        private System.Windows.Forms.RadioButton radioSelf;
        private System.Windows.Forms.RadioButton radioFriend;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.RadioButton radioFugai;
        private System.Windows.Forms.RadioButton radioXuChuan;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tBDir;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox tBPauseSeconds;
        private System.Windows.Forms.TextBox tBFriendID;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button btnReset;

        /// <summary>
        /// Disposes the designer component container (which owns imageList1) along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Single and double clicks on tBDir both open the folder dialog.
        /// radioSelf and radioXuChuan start checked, and tBPauseSeconds starts at "1".
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.panel5 = new System.Windows.Forms.Panel();
            this.ListViewalbumsnames = new System.Windows.Forms.ListView();
            this.panel4 = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.tbShareURL = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.panel6 = new System.Windows.Forms.Panel();
            this.btGetAlbumsNames = new System.Windows.Forms.Button();
            this.btStart = new System.Windows.Forms.Button();
            this.btPause = new System.Windows.Forms.Button();
            this.btStop = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.radioShare = new System.Windows.Forms.RadioButton();
            this.radioPub = new System.Windows.Forms.RadioButton();
            this.radioSelf = new System.Windows.Forms.RadioButton();
            this.radioFriend = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioFugai = new System.Windows.Forms.RadioButton();
            this.radioXuChuan = new System.Windows.Forms.RadioButton();
            this.label4 = new System.Windows.Forms.Label();
            this.tBDir = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.tBPauseSeconds = new System.Windows.Forms.TextBox();
            this.tBFriendID = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.groupBoxLogin = new System.Windows.Forms.GroupBox();
            this.btnReset = new System.Windows.Forms.Button();
            this.checkRememberMe = new System.Windows.Forms.CheckBox();
            this.btnLogin = new System.Windows.Forms.Button();
            this.tbEmail = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.panel3 = new System.Windows.Forms.Panel();
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.label3 = new System.Windows.Forms.Label();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.groupBox1.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel4.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.panel6.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBoxLogin.SuspendLayout();
            this.panel3.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.panel5);
            this.groupBox1.Controls.Add(this.panel4);
            this.groupBox1.Controls.Add(this.progressBar1);
            this.groupBox1.Controls.Add(this.panel3);
            this.groupBox1.Controls.Add(this.statusStrip1);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(840, 538);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.ListViewalbumsnames);
            this.panel5.Location = new System.Drawing.Point(463, 48);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(367, 354);
            this.panel5.TabIndex = 25;
            // 
            // ListViewalbumsnames
            // 
            this.ListViewalbumsnames.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ListViewalbumsnames.FullRowSelect = true;
            this.ListViewalbumsnames.GridLines = true;
            this.ListViewalbumsnames.HideSelection = false;
            this.ListViewalbumsnames.Location = new System.Drawing.Point(0, 0);
            this.ListViewalbumsnames.Name = "ListViewalbumsnames";
            this.ListViewalbumsnames.Size = new System.Drawing.Size(367, 354);
            this.ListViewalbumsnames.TabIndex = 17;
            this.ListViewalbumsnames.UseCompatibleStateImageBehavior = false;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.groupBox2);
            this.panel4.Controls.Add(this.groupBoxLogin);
            this.panel4.Location = new System.Drawing.Point(10, 20);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(445, 382);
            this.panel4.TabIndex = 24;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.tbShareURL);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.panel6);
            this.groupBox2.Controls.Add(this.panel2);
            this.groupBox2.Controls.Add(this.panel1);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.tBDir);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.tBPauseSeconds);
            this.groupBox2.Controls.Add(this.tBFriendID);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Location = new System.Drawing.Point(14, 107);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(420, 272);
            this.groupBox2.TabIndex = 27;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "下载设置";
            // 
            // tbShareURL
            // 
            this.tbShareURL.AccessibleDescription = "分享地址";
            this.tbShareURL.Location = new System.Drawing.Point(91, 54);
            this.tbShareURL.Name = "tbShareURL";
            this.tbShareURL.Size = new System.Drawing.Size(305, 21);
            this.tbShareURL.TabIndex = 36;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(14, 57);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(71, 12);
            this.label7.TabIndex = 35;
            this.label7.Text = "分享URL地址：";
            // 
            // panel6
            // 
            this.panel6.Controls.Add(this.btGetAlbumsNames);
            this.panel6.Controls.Add(this.btStart);
            this.panel6.Controls.Add(this.btPause);
            this.panel6.Controls.Add(this.btStop);
            this.panel6.Location = new System.Drawing.Point(14, 218);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(382, 45);
            this.panel6.TabIndex = 34;
            // 
            // btGetAlbumsNames
            // 
            this.btGetAlbumsNames.Location = new System.Drawing.Point(26, 15);
            this.btGetAlbumsNames.Name = "btGetAlbumsNames";
            this.btGetAlbumsNames.Size = new System.Drawing.Size(75, 23);
            this.btGetAlbumsNames.TabIndex = 15;
            this.btGetAlbumsNames.Text = "获取列表";
            this.btGetAlbumsNames.UseVisualStyleBackColor = true;
            this.btGetAlbumsNames.Click += new System.EventHandler(this.btGetAlbumsNames_Click);
            // 
            // btStart
            // 
            this.btStart.Location = new System.Drawing.Point(117, 15);
            this.btStart.Name = "btStart";
            this.btStart.Size = new System.Drawing.Size(75, 23);
            this.btStart.TabIndex = 10;
            this.btStart.Text = "开始下载";
            this.btStart.UseVisualStyleBackColor = true;
            this.btStart.Click += new System.EventHandler(this.btStart_Click);
            // 
            // btPause
            // 
            this.btPause.Location = new System.Drawing.Point(205, 15);
            this.btPause.Name = "btPause";
            this.btPause.Size = new System.Drawing.Size(75, 23);
            this.btPause.TabIndex = 22;
            this.btPause.Text = "暂停";
            this.btPause.UseVisualStyleBackColor = true;
            this.btPause.Click += new System.EventHandler(this.btPause_Click);
            // 
            // btStop
            // 
            this.btStop.Location = new System.Drawing.Point(292, 15);
            this.btStop.Name = "btStop";
            this.btStop.Size = new System.Drawing.Size(75, 23);
            this.btStop.TabIndex = 11;
            this.btStop.Text = "停止下载";
            this.btStop.UseVisualStyleBackColor = true;
            this.btStop.Click += new System.EventHandler(this.btStop_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.radioShare);
            this.panel2.Controls.Add(this.radioPub);
            this.panel2.Controls.Add(this.radioSelf);
            this.panel2.Controls.Add(this.radioFriend);
            this.panel2.Location = new System.Drawing.Point(14, 87);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(382, 44);
            this.panel2.TabIndex = 33;
            // 
            // radioShare
            // 
            this.radioShare.AutoSize = true;
            this.radioShare.Location = new System.Drawing.Point(284, 14);
            this.radioShare.Name = "radioShare";
            this.radioShare.Size = new System.Drawing.Size(71, 16);
            this.radioShare.TabIndex = 9;
            this.radioShare.Text = "分享相册";
            this.radioShare.UseVisualStyleBackColor = true;
            // 
            // radioPub
            // 
            this.radioPub.AutoSize = true;
            this.radioPub.Location = new System.Drawing.Point(201, 14);
            this.radioPub.Name = "radioPub";
            this.radioPub.Size = new System.Drawing.Size(71, 16);
            this.radioPub.TabIndex = 8;
            this.radioPub.Text = "公共主页";
            this.radioPub.UseVisualStyleBackColor = true;
            // 
            // radioSelf
            // 
            this.radioSelf.AutoSize = true;
            this.radioSelf.Checked = true;
            this.radioSelf.Location = new System.Drawing.Point(10, 14);
            this.radioSelf.Name = "radioSelf";
            this.radioSelf.Size = new System.Drawing.Size(83, 16);
            this.radioSelf.TabIndex = 6;
            this.radioSelf.TabStop = true;
            this.radioSelf.Text = "自己的相册";
            this.radioSelf.UseVisualStyleBackColor = true;
            // 
            // radioFriend
            // 
            this.radioFriend.AutoSize = true;
            this.radioFriend.Location = new System.Drawing.Point(99, 14);
            this.radioFriend.Name = "radioFriend";
            this.radioFriend.Size = new System.Drawing.Size(83, 16);
            this.radioFriend.TabIndex = 7;
            this.radioFriend.Text = "朋友的相册";
            this.radioFriend.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.radioFugai);
            this.panel1.Controls.Add(this.radioXuChuan);
            this.panel1.Location = new System.Drawing.Point(16, 168);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(380, 44);
            this.panel1.TabIndex = 32;
            // 
            // radioFugai
            // 
            this.radioFugai.AutoSize = true;
            this.radioFugai.Location = new System.Drawing.Point(97, 17);
            this.radioFugai.Name = "radioFugai";
            this.radioFugai.Size = new System.Drawing.Size(95, 16);
            this.radioFugai.TabIndex = 18;
            this.radioFugai.Text = "覆盖已有照片";
            this.radioFugai.UseVisualStyleBackColor = true;
            // 
            // radioXuChuan
            // 
            this.radioXuChuan.AutoSize = true;
            this.radioXuChuan.Checked = true;
            this.radioXuChuan.Location = new System.Drawing.Point(7, 17);
            this.radioXuChuan.Name = "radioXuChuan";
            this.radioXuChuan.Size = new System.Drawing.Size(71, 16);
            this.radioXuChuan.TabIndex = 19;
            this.radioXuChuan.TabStop = true;
            this.radioXuChuan.Text = "续传下载";
            this.radioXuChuan.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 142);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(77, 12);
            this.label4.TabIndex = 28;
            this.label4.Text = "下载存放目录";
            // 
            // tBDir
            // 
            this.tBDir.Location = new System.Drawing.Point(109, 139);
            this.tBDir.Name = "tBDir";
            this.tBDir.Size = new System.Drawing.Size(287, 21);
            this.tBDir.TabIndex = 29;
            this.tBDir.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.tBDir_MouseClick);
            this.tBDir.MouseClick += new System.Windows.Forms.MouseEventHandler(this.tBDir_MouseClick);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(166, 27);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(77, 12);
            this.label5.TabIndex = 30;
            this.label5.Text = "朋友/主页ID：";
            // 
            // tBPauseSeconds
            // 
            this.tBPauseSeconds.AccessibleDescription = "退让秒数";
            this.tBPauseSeconds.Location = new System.Drawing.Point(77, 21);
            this.tBPauseSeconds.Name = "tBPauseSeconds";
            this.tBPauseSeconds.Size = new System.Drawing.Size(81, 21);
            this.tBPauseSeconds.TabIndex = 26;
            this.tBPauseSeconds.Text = "1";
            // 
            // tBFriendID
            // 
            this.tBFriendID.AccessibleDescription = "朋友ID";
            this.tBFriendID.Location = new System.Drawing.Point(247, 21);
            this.tBFriendID.Name = "tBFriendID";
            this.tBFriendID.Size = new System.Drawing.Size(148, 21);
            this.tBFriendID.TabIndex = 27;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(18, 26);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(53, 12);
            this.label6.TabIndex = 31;
            this.label6.Text = "退让秒数：";
            // 
            // groupBoxLogin
            // 
            this.groupBoxLogin.Controls.Add(this.btnReset);
            this.groupBoxLogin.Controls.Add(this.checkRememberMe);
            this.groupBoxLogin.Controls.Add(this.btnLogin);
            this.groupBoxLogin.Controls.Add(this.tbEmail);
            this.groupBoxLogin.Controls.Add(this.label1);
            this.groupBoxLogin.Controls.Add(this.label2);
            this.groupBoxLogin.Controls.Add(this.tbPassword);
            this.groupBoxLogin.Location = new System.Drawing.Point(14, 3);
            this.groupBoxLogin.Name = "groupBoxLogin";
            this.groupBoxLogin.Size = new System.Drawing.Size(420, 97);
            this.groupBoxLogin.TabIndex = 26;
            this.groupBoxLogin.TabStop = false;
            this.groupBoxLogin.Text = "人人网账号登陆";
            // 
            // btnReset
            // 
            this.btnReset.Location = new System.Drawing.Point(347, 56);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(67, 23);
            this.btnReset.TabIndex = 34;
            this.btnReset.Text = "退出登陆";
            this.btnReset.UseVisualStyleBackColor = true;
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // checkRememberMe
            // 
            this.checkRememberMe.AutoSize = true;
            this.checkRememberMe.Location = new System.Drawing.Point(281, 25);
            this.checkRememberMe.Name = "checkRememberMe";
            this.checkRememberMe.Size = new System.Drawing.Size(60, 16);
            this.checkRememberMe.TabIndex = 33;
            this.checkRememberMe.Text = "记住我";
            this.checkRememberMe.UseVisualStyleBackColor = true;
            // 
            // btnLogin
            // 
            this.btnLogin.Location = new System.Drawing.Point(281, 56);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new System.Drawing.Size(60, 23);
            this.btnLogin.TabIndex = 32;
            this.btnLogin.Text = "登陆";
            this.btnLogin.UseVisualStyleBackColor = true;
            this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            // 
            // tbEmail
            // 
            this.tbEmail.AccessibleDescription = "账号";
            this.tbEmail.Location = new System.Drawing.Point(75, 21);
            this.tbEmail.Name = "tbEmail";
            this.tbEmail.Size = new System.Drawing.Size(189, 21);
            this.tbEmail.TabIndex = 30;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(37, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(29, 12);
            this.label1.TabIndex = 28;
            this.label1.Text = "账号";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(37, 61);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(29, 12);
            this.label2.TabIndex = 29;
            this.label2.Text = "密码";
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(75, 58);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new System.Drawing.Size(189, 21);
            this.tbPassword.TabIndex = 31;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(658, 514);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(172, 23);
            this.progressBar1.TabIndex = 1;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.webBrowser1);
            this.panel3.Location = new System.Drawing.Point(10, 408);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(820, 100);
            this.panel3.TabIndex = 23;
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.ScrollBarsEnabled = false;
            this.webBrowser1.Size = new System.Drawing.Size(820, 100);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.Url = new System.Uri("", System.UriKind.Relative);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(3, 513);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(834, 22);
            this.statusStrip1.TabIndex = 14;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(131, 17);
            this.toolStripStatusLabel1.Text = "toolStripStatusLabel1";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(461, 20);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 12);
            this.label3.TabIndex = 5;
            this.label3.Text = "相册列表";
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(862, 555);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = "人人照片下载器";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel5.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.panel6.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.groupBoxLogin.ResumeLayout(false);
            this.groupBoxLogin.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        #region 整体方法


        /// <summary>
        /// Sets the string fields and the cookie container before the controls exist, then builds
        /// the UI and runs init.
        /// </summary>
        public Form1()
        {
            albumsDir = "";
            cookieContainer = new CookieContainer();
            email = "";
            pwd = "";
            location = string.Empty;


            InitializeComponent();
            MaximizeBox = false;

            //对listview进行初始化，让它显示详细信息
            ListViewalbumsnames.View = View.Details;

            //在Listview中添加列
            ListViewalbumsnames.Columns.Add("相册名", 240, HorizontalAlignment.Left);
            // Column 0 holds the album name and column 1 its photo count. btStart_Click matches
            // selected rows back to albums by the row text, which is column 0.
            ListViewalbumsnames.Columns.Add("照片数量", 100, HorizontalAlignment.Left);
            // Any exception from init, such as from the registry lookup or CRegister, is shown in
            // a box, and the form stays open with whatever init had set before failing.
            try
            {
                init();
            }
            catch (Exception ex)
            {
                MessageBox.Show("初始化失败！可能是ini.txt,cache.txt或logo.gif文件损坏" + ex);
            }
        }

        /// <summary>
        /// Walks a registry path one key at a time. The first character is dropped and a trailing
        /// backslash added, so "\Software\Microsoft" becomes "Software\Microsoft\" and opens
        /// "Software" and then "Microsoft" under root.
        /// </summary>
        private Microsoft.Win32.RegistryKey OpenRegistryPath(Microsoft.Win32.RegistryKey root, string s)
        {
            s = s.Remove(0, 1) + @"\";

            while (s.IndexOf(@"\") != -1)
            {
                // OpenSubKey returns null for a missing key, so a missing segment makes the next
                // step throw. init does not catch that; the constructor does.
                root = root.OpenSubKey(s.Substring(0, s.IndexOf(@"\")));
                s = s.Remove(0, s.IndexOf(@"\") + 1);
            }

            return root;
        }

        /// <summary>
        /// Loads the licence data and resets the login, buttons, folder and status to their
        /// starting state, then starts the ad thread. It runs only from the constructor.
        /// </summary>
        private void init()
        {
            // The framework is initialised first, then the version, tier, ad URL and licence ID
            // are read from it.
            CRegister.FrameWorkInit();
            RenVersion = CRegister.getRenVersion();
            userType = CRegister.getuserType();
            AdsUrl = CRegister.getAdsUrl();
            LienceID = CRegister.getLienceID();

            // Appends the version after a run of spaces in the window title.
            this.Text = this.Text + "                       " + RenVersion;

            if (userType == 0)
            {
                this.groupBox1.Text = "使用MP3或MP4键盘控制（自己主页版本）";
            }
            else if (1 == userType)
            {
                this.groupBox1.Text = "已注册用户（3个相册下载限制）";

            }
            else if (2 == userType)
            {
                this.groupBox1.Text = "已注册用户（10个相册下载限制）";

            }
            else if (3 == userType)
            {
                this.groupBox1.Text = "已注册用户（不限制）";

            }


            // The licence ID is shown only for registered tiers 1 to 3.
            if (userType != 0)
            {
                this.groupBox1.Text += "   许可证ID:" + LienceID;
            }

            pauseSeconds = 1;

            ID = "";
            FriendID = "";
            PubID = "";
            myAlbums = null;
            isXuChuan = true;


            //用户名和密码重置
            tbEmail.Text = FileUtil.getRememberUser();
            checkRememberMe.Checked = true;
            tbPassword.Text = "";

            //按钮重置
            btStart.Enabled = true;
            btStop.Enabled = false;
            btPause.Enabled = false;


            this.downErrorCount = 0;
            // Reads the current user's Desktop folder from the Explorer shell-folder key and uses
            // it, with a trailing backslash, as the default download folder.
            RegistryKey shell = OpenRegistryPath(Registry.CurrentUser, @"\Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders");
            String desktop = shell.GetValue("Desktop").ToString();
            this.tBDir.Text = desktop + @"\";
            this.tBFriendID.Text = "";
            if (userType == 0)
            {
                this.toolStripStatusLabel1.Text = "就绪，请输入个人主页地址和下载目录";
                Refresh();
            }
            else
            {
                this.toolStripStatusLabel1.Text = "就绪";
                Refresh();
            }

            //系统工具条重置
            this.btStart.Enabled = true;
            this.btPause.Enabled = false;
            this.btPause.Text = "暂停";
            this.btStop.Enabled = false;

            // SynchronizationContext.Current is the UI context here, because init runs on the UI
            // thread after InitializeComponent has created controls. BeginAdsThread uses it to
            // navigate the browser.
            adsThread = new Thread(new ParameterizedThreadStart(this.BeginAdsThread));
            adsThread.Start(SynchronizationContext.Current);
        }

        /// <summary>
        /// Runs briefly on adsThread. It posts the first navigation to the UI thread, then sets up
        /// a repeating 20-minute timer, and the thread returns.
        /// </summary>
        private void BeginAdsThread(object obj)
        {
            //加载广告页面并定时刷新；浏览器只在界面线程（obj为其同步上下文）上操作
            ((SynchronizationContext)obj).Post(delegate { webBrowser1.Navigate(AdsUrl); }, null);
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.AutoReset = true;//设置是执行一次（false）还是一直执行(true)； 
            timer.Interval = 20 * 60000;//设置执行时间间隔(毫秒)；1200000=(1000 * 60)*20=20分钟
            timer.Enabled = true;//是否执行System.Timers.Timer.Elapsed事件；  
            timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);//绑定Elapsed事件  
            timer.SynchronizingObject = this;//Elapsed在界面线程上执行
            timer.Start();
        }

        /// <summary>
        /// Reloads whatever page webBrowser1 is showing each time the timer fires.
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            //刷新导航网页
            webBrowser1.Refresh();
        }

        #endregion

        #region 工具方法
        /// <summary>
        /// Puts the three buttons back to idle: Start on, Stop and Pause off. From downloadThread
        /// each InvokeRequired check is true, so the whole method is run on the UI thread through
        /// Invoke, where the else branches do the work.
        /// </summary>
        private void reset()
        {
            if (btStart.InvokeRequired)
            {
                this.Invoke(new resetDelegate(reset));
            }
            else
            {
                btStart.Enabled = true;
            }

            if (btStop.InvokeRequired)
            {
                this.Invoke(new resetDelegate(reset));
            }
            else
            {
                btStop.Enabled = false;
            }

            if (btPause.InvokeRequired)
            {
                this.Invoke(new resetDelegate(reset));
            }
            else
            {
                btPause.Enabled = false;
            }

        }

        /// <summary>
        /// Copies the trimmed account, password, folder and pause value from the form into fields,
        /// stopping at the first empty or bad entry with a message. It is used by both login and
        /// Start.
        /// </summary>
        private bool readInputs()
        {

            if (tbEmail.Text != null && tbEmail.Text.Trim() != "")
            {
                email = tbEmail.Text.Trim();
            }
            else
            {
                MessageBox.Show("主页账号不能为空！");
                return false;
            }
            if (tbPassword.Text != null && tbPassword.Text.Trim() != "")
            {
                pwd = tbPassword.Text.Trim();

            }
            else
            {
                MessageBox.Show("主页密码不能为空！");
                return false;
            }
            if (tBDir.Text != null && tBDir.Text.Trim() != "")
            {
                albumsDir = tBDir.Text.Trim();
            }
            else
            {
                MessageBox.Show("下载目录不能为空！");
                return false;
            }
            // A blank pause box keeps the previous pauseSeconds. Negative numbers parse: downLoad
            // treats them as 1 s on tier 0 and as no pause on other tiers.
            if (tBPauseSeconds.Text != null && tBPauseSeconds.Text.Trim() != "")
            {
                try
                {
                    pauseSeconds = Int32.Parse(tBPauseSeconds.Text.Trim());
                }
                catch (Exception)
                {
                    MessageBox.Show("时间退让参数设置不正确！");
                    return false;
                }

            }



            return true;
        }

        /// <summary>
        /// Opens the folder picker rooted at the Desktop. On OK the chosen path plus a backslash
        /// replaces tBDir; on cancel the text stays as it is.
        /// </summary>
        private void tBDir_MouseClick(object sender, MouseEventArgs e)
        {
            folderBrowserDialog1.Description = "选择用于存放人人照片相册碎片的本地文件夹";//描述内容
            folderBrowserDialog1.ShowNewFolderButton = true;//是否显示新建文件夹按钮
            folderBrowserDialog1.RootFolder = Environment.SpecialFolder.Desktop;//指定根文件夹

            DialogResult dr = folderBrowserDialog1.ShowDialog();
            if (dr == DialogResult.OK)
            {
                this.tBDir.Text = folderBrowserDialog1.SelectedPath + @"\";//返回选定的文件夹路径
            }
        }

        /// <summary>
        /// Also called from Form1_FormClosed, with null arguments, and from btnReset_Click; neither
        /// argument is used.
        /// </summary>
        private void btStop_Click(object sender, EventArgs e)
        {
            // Before the first download downloadThread is null. The exception is swallowed and
            // the buttons are still reset.
            try
            {
                if (downloadThread.IsAlive)
                {
                    // A suspended thread can't be aborted, so a paused download is resumed first.
                    if ((downloadThread.ThreadState & System.Threading.ThreadState.Suspended) != 0)
                    {
                        downloadThread.Resume();
                    }
                    // Abort raises ThreadAbortException in BeginDownLoadAlbums, which then never
                    // reaches its final status or reset. The button and label updates below take
                    // their place.
                    downloadThread.Abort();
                }
            }
            catch (Exception)
            {
            }

            btStart.Enabled = true;
            btStop.Enabled = false;
            btPause.Enabled = false;
            btPause.Text = @"暂停";
            this.toolStripStatusLabel1.Text = "任务已经停止。";
        }
        #endregion

        /// <summary>
        /// Lists the albums for the chosen source into myAlbums and ListViewalbumsnames. It needs a
        /// logged-in ID.
        /// </summary>
        private void btGetAlbumsNames_Click(object sender, EventArgs e)
        {
            this.toolStripStatusLabel1.Text = "正在获取相册名称...........";
            Refresh();


            if (ID != null && ID.Trim() != "")
            {

                String url = this.getAlbumProfileURL(AlbumPrivacy.MySelf);
                String content = myGet(url);



                try
                {
                    /*获取相册名*/
                    if (this.radioSelf.Checked)
                    {
                        url = this.getAlbumProfileURL(AlbumPrivacy.MySelf);
                        content = myGet(url);
                        myAlbums = this.getUserAlbums(content, AlbumPrivacy.MySelf);
                    }
                    else if (this.radioFriend.Checked)
                    {
                        // The friend ID and the public-page ID share the tBFriendID box; a blank
                        // box stops the listing with a prompt.
                        if (tBFriendID.Text != null && tBFriendID.Text.Trim() != "")
                        {
                            FriendID = tBFriendID.Text.Trim();
                        }
                        else
                        {
                            MessageBox.Show("请输入朋友的人人ID");
                            return;
                        }
                        url = this.getAlbumProfileURL(AlbumPrivacy.Friend);
                        content = myGet(url);
                        myAlbums = this.getUserAlbums(content, AlbumPrivacy.Friend);
                    }
                    else if (this.radioPub.Checked)
                    {
                        if (tBFriendID.Text != null && tBFriendID.Text.Trim() != "")
                        {
                            PubID = tBFriendID.Text.Trim();
                        }
                        else
                        {
                            MessageBox.Show("请输入公共主页的ID。公共主页的地址应类似于：http://page.renren.com/examplepage");
                            return;
                        }
                        url = this.getAlbumProfileURL(AlbumPrivacy.Pub);
                        content = myGet(url);
                        myAlbums = this.getUserAlbums(content, AlbumPrivacy.Pub);
                    }
                    else if (this.radioShare.Checked)
                    {
                        // Shared albums are fetched straight from the entered URL;
                        // getAlbumProfileURL has no case for them.
                        if (!this.tbShareURL.Text.Trim().Equals(""))
                        {
                            myAlbums = this.getUserShareAlbums(this.tbShareURL.Text.Trim(), AlbumPrivacy.Share);
                        }
                        else
                        {
                            MessageBox.Show("请在【分享个人相册的URL地址中输入地址】,如:http://share.renren.com/share/xxxxx/12345678");
                            return;
                        }
                    }
                }
                catch (Exception)
                {
                    myAlbums = null;
                    this.toolStripStatusLabel1.Text = "网络访问故障，请重新验证请求或暂时退出！";
                    Refresh();
                }
                ////获取Listview的每个列对应文本
                this.ListViewalbumsnames.Items.Clear();
                if (myAlbums != null)
                {
                    foreach (album a in myAlbums)
                    {
                        // Arguments are the name and count cells, no image, the default text
                        // colour and a fixed pink background.
                        ListViewItem lvi = new ListViewItem(new string[] { a.name, a.count + "" }, -1, Color.Empty, Color.FromArgb(192, 128, 156), null);
                        ListViewalbumsnames.Items.Add(lvi);
                    }
                }
                else
                {
                    MessageBox.Show("没有得到有效的相册名称，请重试，或者输入个人相册的彻底URL（/!a/之前）");
                }


            }
            else
            {
                MessageBox.Show("请点击【登陆人人网】进行账号。");
                btnLogin.Focus();
                return;
            }
        }

        /// <summary>
        /// Validates the inputs, chooses resume or overwrite mode, and starts a new downloadThread
        /// on either the whole list or the selected albums.
        /// </summary>
        private void btStart_Click(object sender, EventArgs e)
        {
            if (readInputs() == false)
            {
                return;
            }



            // A fresh thread is made on each click; downloadThread then points to the newest one,
            // which pause and stop act on.
            downloadThread = new Thread(new ParameterizedThreadStart(this.BeginDownLoadAlbums));
            if (this.radioXuChuan.Checked)
            {
                isXuChuan = true;
            }
            else if (this.radioFugai.Checked)
            {
                isXuChuan = false;
            }


            // When Configuration.IsRegVersion is false the whole myAlbums list is passed, but
            // BeginDownLoadAlbums stops after the first album. A null list does nothing, with no
            // message.
            if (!Configuration.IsRegVersion)
            {
                if (this.myAlbums != null)
                {
                    btStart.Enabled = false;
                    btStop.Enabled = true;
                    btPause.Enabled = true;
                    downloadThread.Start(myAlbums);
                }
            }
            else
            {

                if (ListViewalbumsnames.SelectedItems.Count != 0)
                {

                    ArrayList downAlbums = new ArrayList();
                    // An album is queued once for each selected row with its name. Two albums both
                    // named "X" and both selected are therefore each queued twice.
                    foreach (ListViewItem lvi in ListViewalbumsnames.SelectedItems)
                    {
                        foreach (album a in myAlbums)
                        {
                            if (a.name == lvi.Text)
                            {
                                downAlbums.Add(a);
                            }
                        }
                    }
                    btStart.Enabled = false;
                    btStop.Enabled = true;
                    btPause.Enabled = true;
                    btPause.Text = "暂停";
                    downloadThread.Start(downAlbums);
                }
                else
                {
                    MessageBox.Show("请点击【获取列表】并选择要下载的相册");
                }

            }
        }

        /// <summary>
        /// Body of downloadThread. obj is the ArrayList from btStart_Click.
        /// </summary>
        private void BeginDownLoadAlbums(object obj)
        {
            //将本次下载清0
            downErrorCount = 0;
            if (obj is ArrayList)
            {
                ArrayList albums = (ArrayList)obj;
                if (albums != null)
                {


                    foreach (album a in albums)
                    {
                        // The radio buttons are re-read for every album, so changing the source
                        // during a run changes how the remaining albums are fetched.
                        if (this.radioSelf.Checked)
                        {
                            downLoad(a, AlbumPrivacy.MySelf);
                        }
                        else if (this.radioFriend.Checked)
                        {
                            downLoad(a, AlbumPrivacy.Friend);
                        }
                        else if (this.radioPub.Checked)
                        {
                            downLoad(a, AlbumPrivacy.Pub);
                        }
                        else if (this.radioShare.Checked)
                        {
                            downLoad(a, AlbumPrivacy.Share);
                        }
                        if (!Configuration.IsRegVersion) break;

                    }
                }


                // Writes the summary with the failure count. On tier 0 it also tries to open a
                // fixed web page in the default browser.
                if (userType != 0)
                {
                    this.toolStripStatusLabel1.Text = "所有相片下载完毕。下载失败" + this.downErrorCount + "张。";
                }
                else
                {
                    this.toolStripStatusLabel1.Text = "免费版本不可下载。下载失败" + this.downErrorCount + "张。该版本只能下载己方主页的相册，有限制数量，且无增量下载功能。";
                    String itemvalue = "http://www.photo-helper.example/cgi-bin/normal.cgi?id=1";
                    //只有自己主页的相册才提供点击访问URL
                    if (CRegister.getuserType() == 0)
                    {
                        // Where no program opens web addresses, the page is not shown and the run
                        // still ends normally.
                        try
                        {
                            Process.Start(itemvalue);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

            }
            // Reached only when the thread ends normally; an aborted run relies on btStop_Click
            // instead.
            reset();
        }

        /// <summary>
        /// Saves the raw profile page, then reads the album count from group 1 of a CRegister
        /// regex, using the public-page pattern when radioPub is checked.
        /// </summary>
        private int getUserAlbumsCount(String content)
        {
            /*获取原始的相册配置数据*/
            FileUtil.writeFileContent("albumsOriginalData.txt", content);
            int num = 0;

            //获得相册个数
            Regex re = new Regex(CRegister.getAlbumsCountRE());
            if (this.radioPub.Checked == true)
            {
                re = new Regex(CRegister.getpublicFriendAlbumsCountRE());
            }
            MatchCollection mc = re.Matches(content);

            // Only a single match is trusted. Zero or several matches give 0, which getUserAlbums
            // treats as "no albums".
            if (mc.Count == 1)
            {
                GroupCollection gc = mc[0].Groups;
                CaptureCollection cc = gc[1].Captures;
                num = Int32.Parse(cc[0].ToString());
            }
            return num;
        }

        /// <summary>
        /// Turns a profile page into a list of albums by paging through the owner's album list.
        /// </summary>
        private ArrayList getUserAlbums(String content, AlbumPrivacy who)
        {

            ArrayList albums = null;


            int num = getUserAlbumsCount(content);
            // Example: 30 albums at 15 per page gives 3 pages (0, 1, 2), and 29 gives 2; public
            // pages divide by 10 instead.
            int totalpage = num / albumsEveryPageCount + 1;
            if (who == AlbumPrivacy.Pub)
            {
                totalpage = num / publicAlbumsEveryPageCount + 1;
            }
            FileUtil.writeFileContent("count.txt", "albums num:" + num);
            this.toolStripStatusLabel1.Text = "已获取所有相册名称,开始下载....";
            Refresh();

            // The list URL is a CRegister base plus the owner ID plus the page query; page j is
            // appended in the loop. Public pages use the "/!hot" listing.
            String url = CRegister.getselfAlbumsURL() + this.ID + "/!album!list?page=";
            if (who == AlbumPrivacy.Friend)
            {
                url = CRegister.getfriendAlbumsURL() + this.FriendID + "/!album!list?page=";
            }
            if (who == AlbumPrivacy.Pub)
            {
                url = CRegister.getpublicAlbumsURL() + this.PubID + "/!hot?page=";
            }

            FileUtil.writeFileContent("myPageTO.txt", "getAlbumsList():myURL=" + url);

            // With a count of 0 nothing is fetched, the account message is shown and null is
            // returned.
            if (num != 0)
            {
                albums = new ArrayList(num);


                for (int j = 0; j < totalpage; j++)
                {
                    String url2 = url + j.ToString();
                    String content2 = myGet(url2);
                    FileUtil.writeFileContent("singleTopage.txt", content2);
                    Regex re2 = new Regex(CRegister.getselfAlbumsRegex());
                    if (who == AlbumPrivacy.Friend)
                    {
                        re2 = new Regex(CRegister.getfriendAlbumsRegex());
                    }
                    if (who == AlbumPrivacy.Pub)
                    {
                        re2 = new Regex(CRegister.getpublicAlbumsRegex());
                    }

                    MatchCollection mc2 = re2.Matches(content2);
                    if (mc2.Count != 0)
                    {
                        // For own and friend albums, group 4 is the album URL, group 2 its name
                        // and group 3 its photo count.
                        if (who == AlbumPrivacy.MySelf || who == AlbumPrivacy.Friend)
                        {
                            for (int i = 0; i < mc2.Count; i++)
                            {


                                GroupCollection gc = mc2[i].Groups;
                                CaptureCollection cc = gc[4].Captures;
                                CaptureCollection cc2 = gc[2].Captures;
                                CaptureCollection cc3 = gc[3].Captures;


                                album a = new album();
                                a.url = cc[0].ToString();
                                a.name = cc2[0].ToString();
                                a.count = Int32.Parse(cc3[0].ToString());

                                albums.Add(a);
                            }
                        }
                        if (who == AlbumPrivacy.Pub)
                        {
                            for (int i = 0; i < mc2.Count; i++)
                            {


                                GroupCollection gc = mc2[i].Groups;

                                CaptureCollection cc = gc[1].Captures;

                                CaptureCollection cc2 = gc[2].Captures;
                                CaptureCollection cc3 = gc[3].Captures;


                                album a = new album();
                                // For public pages, group 1 is a path appended to the public base
                                // URL with its last character dropped, and groups 2 and 3 are the
                                // name and count as above.
                                a.url = CRegister.getpublicAlbumsURL().Substring(0, CRegister.getpublicAlbumsURL().Length - 1) + cc[0].ToString();
                                a.name = cc2[0].ToString();
                                a.count = Int32.Parse(cc3[0].ToString());

                                albums.Add(a);
                            }

                        }


                    }
                }
            }
            else
            {
                MessageBox.Show("账号或密码不正确，你的帐号可能被人人网锁定或查找不到该用户。");
            }
            this.toolStripStatusLabel1.Text = "存在的相册数量:";
            return albums;
        }

        /// <summary>
        /// Builds a one-album list from a share page: the URL is the entered address, and the name
        /// and count come from group 1 of the first match of each share regex.
        /// </summary>
        private ArrayList getUserShareAlbums(string shareURL, AlbumPrivacy who)
        {
            ArrayList shareAlbums = new ArrayList(1);
            if (who == AlbumPrivacy.Share)
            {

                album a = new album();
                a.url = shareURL;


                Regex reAlbumName = new Regex(CRegister.getshareAlbumNameRegex());
                Regex reAlbumCount = new Regex(CRegister.getshareAlbumCountRegex());

                string content = myGet(shareURL);
                MatchCollection mcAlbumName = reAlbumName.Matches(content);
                MatchCollection mcAlbumCount = reAlbumCount.Matches(content);
                // Without a name match the list stays empty. With a name but no count match,
                // indexing the count matches throws, and the caller reports a network fault.
                if (mcAlbumName.Count != 0)
                {
                    GroupCollection gcAlbumName = mcAlbumName[0].Groups;
                    CaptureCollection ccAlbumName = gcAlbumName[1].Captures;

                    a.name = ccAlbumName[0].ToString();

                    GroupCollection gcAlbumCount = mcAlbumCount[0].Groups;
                    CaptureCollection ccAlbumCount = gcAlbumCount[1].Captures;
                    a.count = Int32.Parse(ccAlbumCount[0].ToString());

                    shareAlbums.Add(a);
                }

            }
            return shareAlbums;
        }

        /// <summary>
        /// Saves every photo of one album into albumsDir plus the album's cleaned name, paging
        /// through the album with "?curpage=j".
        /// </summary>
        private void downLoad(album a, AlbumPrivacy who)
        {
            String content = myGet(a.url);
            // The page count comes from the listed photo count. Example: 45 photos at 20 per page
            // gives 3 pages (0..2), and 40 also gives 3, the last of which has no matches and is
            // skipped.
            int albumCount = a.count;
            //一个相册下得图片是要分页的。每页最多至多20张。

            int totalpage = albumCount / photoEveryPageCount + 1;
            if (who == AlbumPrivacy.Pub)
            {
                totalpage = albumCount / publicPhotoEveryPageCount + 1;
            }
            if (who == AlbumPrivacy.Share)
            {
                totalpage = albumCount / sharePhotoEveryPageCount + 1;
            }

            String url = a.url + "?curpage=";
            #region 开始下载图片

            if (albumCount != 0)
            {
                for (int j = 0; j < totalpage; j++)
                {
                    String url2 = url + j.ToString();
                    String content2 = myGet(url2);
                    FileUtil.writeFileContent("singleAlbumPhotoOriginalData.txt", content2);
                    Regex re2 = new Regex(CRegister.getselfPhotoRegex());
                    if (who == AlbumPrivacy.Friend)
                    {
                        re2 = new Regex(CRegister.getfriendPhotoRegex());
                    }
                    if (who == AlbumPrivacy.Pub)
                    {
                        re2 = new Regex(CRegister.getpublicPhotoRegex());
                    }
                    if (who == AlbumPrivacy.Share)
                    {
                        re2 = new Regex(CRegister.getsharePhotoRegex());
                    }

                    // A failed page fetch yields null from myGet and is matched as an empty page,
                    // so it adds nothing.
                    MatchCollection mc2 = re2.Matches(content2 ?? "");

                    if (mc2.Count != 0)
                    {
                        for (int i = 0; i < mc2.Count; i++)
                        {

                            GroupCollection gc = mc2[i].Groups;
                            CaptureCollection interURL = null;

                            String photolink = "";

                            // For own and friend albums group 2 is the photo page link. For public
                            // pages group 1 is a path joined to the public base URL as in
                            // getUserAlbums, and for shares group 1 is the link.
                            if (who == AlbumPrivacy.MySelf || who == AlbumPrivacy.Friend)
                            {
                                interURL = gc[2].Captures;
                                photolink = interURL[0].ToString();

                            }
                            if (who == AlbumPrivacy.Pub)
                            {
                                interURL = gc[1].Captures;
                                photolink = CRegister.getpublicAlbumsURL().Substring(0, CRegister.getpublicAlbumsURL().Length - 1);
                                photolink += interURL[0].ToString();
                            }
                            if (who == AlbumPrivacy.Share)
                            {
                                interURL = gc[1].Captures;
                                photolink=interURL[0].ToString();
                            }
                            
                            photo p = new photo();
                            // The photo page is fetched to find the full image URL, and its last
                            // path segment becomes the file name. Example: ".../p/b.jpg" gives
                            // "b.jpg". An empty URL gives an empty name.
                            p.url = this.getPhotoURL(photolink).Trim();
                            int index = p.url.LastIndexOf("/");
                            p.name = toLocalName(p.url.Substring(index + 1, p.url.Length - index - 1));

                            //将图片存放在Cache中
                            try
                            {
                                // Creating an existing folder does nothing, so this repeats
                                // harmlessly for each photo. On failure the rest of this album is
                                // dropped, and the run moves on to the next album.
                                Directory.CreateDirectory(albumsDir + toLocalName(a.name));
                            }
                            catch (Exception)
                            {
                                MessageBox.Show("相册图片目录创建失败！请停止运行");
                                return;
                            }

                            // The pause is in seconds: 3 means Thread.Sleep(3000). The free
                            // tier waits at least 1 s. Other tiers skip the pause when the value
                            // is 0 or negative.
                            if (userType == 0)
                            {
                                //退让参数为0，自己主页的相册也要退让参数最小为1秒
                                if (pauseSeconds <= 0)
                                {
                                    Thread.Sleep(1000);
                                }
                                else
                                {
                                    Thread.Sleep(pauseSeconds * 1000);
                                }
                            }
                            else
                            {
                                if (pauseSeconds > 0)
                                {
                                    Thread.Sleep(pauseSeconds * 1000);
                                }
                            }

                            // One-based position used for the progress text and the tier-0 cap. It
                            // always uses 20 per page; for example page j=1, match i=2 gives 20 +
                            // 3 = 23.
                            int currentAlbumItemIndex = j * photoEveryPageCount + (i + 1);
                            //如果不是注册版本，则不可以继续，只能下载头4个文件
                            if (userType == 0)
                            {
                                // The break leaves only this page's loop. Later pages are still
                                // fetched, and each one's first photo is resolved and paused on
                                // before breaking again.
                                if (currentAlbumItemIndex > 4)
                                {
                                    break;
                                }
                            }

                            // The label is set from downloadThread while the download runs.
                            this.toolStripStatusLabel1.Text = "正在下载【" + a.name + "】的第" + currentAlbumItemIndex + "/" + a.count + "张照片。";

                            // Saves into the album folder; failures are logged and counted inside
                            // saveNetImg, not thrown.
                            saveNetImg(p.url, p.name, albumsDir + toLocalName(a.name));


                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Fetches a photo page, saves it to a debug file, and extracts the large-image URL from
        /// group 1 of a CRegister regex.
        /// </summary>
        private String getPhotoURL(String photolink)
        {
            String url = "";
            String content = myGet(photolink);
            FileUtil.writeFileContent("vlaue.txt", content);

            Regex re = new Regex(CRegister.getlargeurlPhotoURLRegex());
            MatchCollection mc = re.Matches(content ?? "");
            if (mc.Count != 0)
            {
                // Only the last match is kept. With no match, or a page that fails to load, the
                // result is "", whose download then fails and is counted.
                for (int i = 0; i < mc.Count; i++)
                {
                    GroupCollection gc = mc[i].Groups;
                    CaptureCollection cc = gc[1].Captures;

                    // Each match overwrites url. Because the pattern below is an @ string, it
                    // removes the literal characters backslash, u, 0023 followed by tag, not a
                    // '#'.
                    url = cc[0].ToString();
                    //去掉热点#tag
                    url = url.Replace(@"\u0023tag", "");
                }
            }
            return url;
        }

        /// <summary>
        /// Builds the profile URL that getUserAlbumsCount reads. Own and friend albums pass the
        /// logged-in ID as hostid. Public pages ask for 500 per page; Share gets null.
        /// </summary>
        private String getAlbumProfileURL(AlbumPrivacy who)
        {
            String ret = null;
            if (who == AlbumPrivacy.MySelf)
            {
                ret = "http://photo.renren.com/getalbumprofile.do?owner=" + this.ID + "&hostid=" + this.ID;
            }
            if (who == AlbumPrivacy.Friend)
            {
                ret = "http://photo.renren.com/getalbumprofile.do?owner=" + FriendID + "&hostid=" + this.ID;
            }
            if (who == AlbumPrivacy.Pub)
            {

                ret = "http://photo.renren.com/getPhotoAlbumProfile.do?owner=" + this.PubID + "&__view=async-albums&page=1&pageSize=500";
            }
            return ret;
        }

        /// <summary>
        /// Plain GET that returns the body decoded as UTF-8 and follows redirects. Any exception is
        /// written to the console and turned into a null result.
        /// </summary>
        private String myGet(String url)
        {
            String content = null;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

                // Set the request(connect) method and it's parameter
                request.Method = "GET";
                request.KeepAlive = true;
                request.ContentType = "text/html; charset=utf-8";
                // Sending the shared container is what makes these requests act as the logged-in
                // user.
                request.CookieContainer = cookieContainer;
                request.AllowAutoRedirect = true;


                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                // New response cookies are merged into the shared container so later requests send
                // them too; their details are only printed to the console.
                if (response.Cookies.Count > 0)
                {
                    this.cookieContainer.Add(response.Cookies);
                    foreach (Cookie c in response.Cookies)
                    {
                        Console.WriteLine(c.Name);
                        Console.WriteLine(c.Path);
                        Console.WriteLine(c.TimeStamp);
                    }
                }

                StreamReader sRdr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                content = sRdr.ReadToEnd();
                Console.Write(".");
                // The body has already been read to the end here, so aborting and closing only
                // free the connection.
                request.Abort();
                sRdr.Close();
                response.Close();
            }
            catch (Exception)
            {
                Console.Write("对应的文件可能不存在。");
            }

            // Null whenever the request or read fails. The album-list callers pass this straight to
            // Regex.Matches, whose exception they report as a network fault; the download thread
            // reads it as an empty page.
            return content;
        }//myGet()

        /// <summary>
        /// Image variant of myGet: no redirects are followed, response cookies are merged, and null
        /// is returned on any failure.
        /// </summary>
        private Stream myGetImage(String url)
        {
            Stream o = null;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

                // Set the request(connect) method and it's parameter
                request.Method = "GET";
                request.KeepAlive = true;
                request.ContentType = "image/jpeg";
                request.CookieContainer = cookieContainer;
                request.AllowAutoRedirect = false;


                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                if (response.Cookies.Count > 0)
                {
                    this.cookieContainer.Add(response.Cookies);
                }
                o = response.GetResponseStream();
                Console.Write("图片类型");
                request.Abort();
                response.Close();
            }
            catch (Exception)
            {
                Console.Write("对应的文件可能不存在。");
            }

            return o;
        }//Stream

        /// <summary>
        /// Makes a local file or folder name by replacing each character
        /// Path.GetInvalidFileNameChars lists with '_'. Example: "a/b:c" becomes "a_b_c". Null and
        /// "" come back unchanged.
        /// </summary>
        private static String toLocalName(String name)
        {
            if (name == null)
            {
                return name;
            }
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            // A name made only of dots and spaces, such as "..", would point at a relative
            // directory, so its dots become underscores: ".." becomes "__".
            if (name.Length > 0 && name.Trim().Trim('.').Length == 0)
            {
                name = name.Replace('.', '_');
            }
            return name;
        }

        /// <summary>
        /// Downloads one image to localDir + "\" + imgName with a new WebClient, which does not
        /// carry the session cookies.
        /// </summary>
        private void saveNetImg(String imgURL, String imgName, String localDir)
        {
            WebClient myWebClient = new WebClient();

            string localPath = localDir + @"\" + imgName;
            // In resume mode any existing file of that name counts as done, whatever its size.
            try
            {

                //如果是续传，则对本地已经存在的不再进行下载
                if (isXuChuan)
                {
                    //已经存在
                    if (File.Exists(localPath))
                    {
                        Console.WriteLine("图片相对路径：{0}", localPath);
                        return;
                    }

                }

                Console.WriteLine("图片外循URL：" + imgURL + ",绝对路径：" + localPath);
                myWebClient.DownloadFile(imgURL, localPath);

                // Successful saves are logged only on registered tiers; failures are logged on
                // every tier.
                if (userType != 0)
                {
                    FileUtil.Logs(localDir, imgURL, true);
                }

            }
            catch (Exception)
            {
                // Any failure, such as an empty URL, an empty name, a network error or a write
                // error, is logged, counted in downErrorCount and otherwise ignored, so the album
                // continues.
                Console.Write("相册:{0}，图片：{1}有不存在，可能包含特殊字符。", localDir, imgURL);
                FileUtil.Logs(localDir, imgURL, false);
                this.downErrorCount++;
            }

        }

        /// <summary>
        /// On close it stops any download, ends the ad thread, opens the tier-0 web page if that
        /// tier applies, and shuts the CRegister framework down last.
        /// </summary>
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.btStop_Click(null,null);
            if (this.adsThread != null)
            {
                this.adsThread.Abort();
            }
            //只有己方主页版本才提醒监视
            if (userType == 0)
            {
                String itemvalue = "http://www.photo-helper.example/cgi-bin/normal.cgi?id=1";
                //只有自己主页的相册才提供点击访问URL
                if (CRegister.getuserType() == 0)
                {
                    try
                    {
                        Process.Start(itemvalue);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            CRegister.FrameWorkEnd();

        }


        /// <summary>
        /// Toggles on the button text: "暂停" suspends downloadThread and relabels the button "恢复",
        /// and "恢复" resumes it. The text switches even when the thread is not alive or was never
        /// started.
        /// </summary>
        private void btPause_Click(object sender, EventArgs e)
        {
            Button b = (Button)sender;
            if (b.Text.Trim().Equals("暂停"))
            {
                try
                {
                    if (downloadThread.IsAlive)
                    {
                        // A suspended thread stays suspended until Resume, which is why
                        // btStop_Click resumes it before Abort.
                        downloadThread.Suspend();
                    }
                }
                catch (Exception)
                {
                }
                this.btPause.Text = "恢复";
                this.btStart.Enabled = false;
                this.btStop.Enabled = true;
                this.toolStripStatusLabel1.Text = "任务进程被暂时挂起。";
            }
            else if (b.Text.Trim().Equals("恢复"))
            {
                try
                {
                    if (downloadThread.IsAlive)
                    {
                        downloadThread.Resume();
                    }
                }
                catch (Exception)
                {
                }
                this.btPause.Text = "暂停";
                this.btStart.Enabled = false;
                this.btStop.Enabled = true;
                this.toolStripStatusLabel1.Text = "任务进程已经恢复。";
            }

        }

        /// <summary>
        /// Logs in only while ID is empty. CRegister.getID checks the credentials, the licence is
        /// then checked, and the cookie text from CRegister is loaded into cookieContainer.
        /// </summary>
        private void btnLogin_Click(object sender, EventArgs e)
        {
            if (ID == null || ID.Trim().Equals(""))
            {
                this.toolStripStatusLabel1.Text = "正在登陆中，请稍候..........";
                Refresh();
                ID = "";
                ListViewalbumsnames.Items.Clear();
                // readInputs also checks the download folder and the pause value, so login fails
                // until those are valid too.
                if (readInputs() == false)
                {
                    return;
                }




                //登陆获得ID
                int id = CRegister.getID(email, pwd);
                // -1 is the failure value; any other number becomes ID.
                if (id != -1)
                {
                    this.ID = id.ToString();
                    // The remembered account is replaced with this email, or cleared when the box
                    // is unchecked; init puts it back into tbEmail at the next start.
                    if (checkRememberMe.Checked)
                    {
                        FileUtil.setRememberUser(email);
                    }
                    else
                    {
                        FileUtil.setRememberUser("");
                    }
                }
                else
                {
                    MessageBox.Show("账号或密码不正确，你的帐号可能被人人网锁定或查找不到该用户。\n如果你是通过新浪微博登陆的。请用新浪微博的账号和密码进行登陆。");
                    this.toolStripStatusLabel1.Text = "出现错误！请检查人人账号及密码是否正确，要么是您的人人帐号可能已经被锁定！";
                    Refresh();
                    return;
                }


                if (ID != null && ID.Trim() != "")
                {

                    // A non-zero result calls CRegister.refuse and stops here. ID stays set, so
                    // another Login click reports "already logged in" until btnReset_Click clears
                    // it.
                    if (CRegister.isRegistUser(ID) != 0)
                    {
                        CRegister.refuse();
                        return;
                    }

                    this.toolStripStatusLabel1.Text = "开始获取相册名称...........";
                    Refresh();


                    // The cookie text is parsed line by line; blank lines and lines starting with
                    // '#' are skipped.
                    CookieCollection cookiec = new CookieCollection();
                    String cookie = CRegister.getCookies(ID);




                    String[] cookies = cookie.Split('\n');
                    foreach (String s in cookies)
                    {
                        if (s.Trim() != "" && !s.Trim().StartsWith("#"))
                        {
                            // Tab-separated fields: 0 domain, 2 path, 4 expiry, 5 name, 6 value.
                            // RemoveEmptyEntries drops empty fields, so every field must be
                            // non-empty for these positions to line up.
                            String[] valueInfos = s.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
                            Cookie ccc = new Cookie();
                            ccc.Domain = valueInfos[0];
                            // The expiry number is read as DateTime ticks.
                            ccc.Expires = new DateTime(Int64.Parse(valueInfos[4]));
                            ccc.Path = valueInfos[2];
                            ccc.Name = valueInfos[5];
                            ccc.Value = valueInfos[6];
                            cookiec.Add(ccc);
                        }
                    }
                    cookieContainer.Add(cookiec);
                    this.toolStripStatusLabel1.Text = "欢迎用户" + email + "再次光临";
                    // The account boxes stay locked until btnReset_Click re-enables them.
                    tbEmail.Enabled = false;
                    tbPassword.Enabled = false;


                }
                else
                {
                    this.toolStripStatusLabel1.Text = "未能获取到自己的人人ID";
                }

            }
            else
            {

                MessageBox.Show("你已经登陆了。要操作另一个账号请先点击【退出登陆】。");
            }
        }

        /// <summary>
        /// Logs out: it clears the ID, the credentials, the boxes and the album list, and stops a
        /// running download. Cookies already in cookieContainer are kept.
        /// </summary>
        private void btnReset_Click(object sender, EventArgs e)
        {

            if (ID != null && !ID.Equals(""))
            {

                ID = "";
                email = "";
                pwd = "";
                tbEmail.Text = "";
                tbPassword.Text = "";
                tbEmail.Enabled = true;
                tbPassword.Enabled = true;
                this.ListViewalbumsnames.Items.Clear();
                if (myAlbums != null)
                {
                    // Clearing empties the shared list in place, rather than setting myAlbums to
                    // null.
                    myAlbums.Clear();
                }

                //启动准备
                if (downloadThread != null && downloadThread.IsAlive)
                {
                    btStop_Click(sender, e);
                }

            }
            else
            {
                this.toolStripStatusLabel1.Text = "还没有登陆，没必要退出登陆了！";
                MessageBox.Show("还没有登陆，没必要退出登陆了！");
            }
        }

        /// <summary>
        /// Shows the splash screen modally while the form loads, so the main window waits until the
        /// splash is closed.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            Splash splash = new Splash();
            splash.ShowDialog();
        }
    }
}
