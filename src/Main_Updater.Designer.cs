namespace Updater {
    partial class Main_Updater {
        /// <summary>
        /// Variabile di progettazione necessaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Pulire le risorse in uso.
        /// </summary>
        /// <param name="disposing">true se devono essere eliminate le risorse gestite; in caso contrario false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Codice generato da Progettazione Windows Form

        /// <summary>
        /// Metodo necessario per il supporto della finestra di progettazione. Non modificare
        /// il contenuto del metodo con l'editor di codice.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Updater.Main_Updater));
            this.pictSend = new System.Windows.Forms.PictureBox();
            this.pnlAvanzamentoComandi = new System.Windows.Forms.Panel();
            this.pnlHeads = new System.Windows.Forms.Panel();
            this.btnE2 = new System.Windows.Forms.Button();
            this.btnList = new System.Windows.Forms.ImageList(this.components);
            this.btnE1 = new System.Windows.Forms.Button();
            this.wt_lblMainPath = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnCopy = new System.Windows.Forms.Button();
            this.wt_lavoratore = new System.ComponentModel.BackgroundWorker();
            this.foldBrowserDlg = new System.Windows.Forms.FolderBrowserDialog();
            this.wt_txt = new System.Windows.Forms.TextBox();
            this.wt_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.pnlLic = new System.Windows.Forms.Panel();
            this.rdOK = new System.Windows.Forms.RadioButton();
            this.rdCancel = new System.Windows.Forms.RadioButton();
            this.pnlLicInt = new System.Windows.Forms.Panel();
            this.wt_lic = new System.Windows.Forms.RichTextBox();
            this.btnMainPath = new System.Windows.Forms.Button();
            this.wt_MainPath = new System.Windows.Forms.TextBox();
            this.lblInfo = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.img = new System.Windows.Forms.Label();
            this.imgList = new System.Windows.Forms.ImageList(this.components);
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnYes = new System.Windows.Forms.Button();
            this.yesnoList = new System.Windows.Forms.ImageList(this.components);
            this.btnNO = new System.Windows.Forms.Button();
            this.btnEnd = new System.Windows.Forms.Button();
            this.endList = new System.Windows.Forms.ImageList(this.components);
            this.btnUpdate = new System.Windows.Forms.Button();
            this.continueList = new System.Windows.Forms.ImageList(this.components);
            this.btnCloseApp = new System.Windows.Forms.Button();
            this.closeAppList = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictSend)).BeginInit();
            this.pnlAvanzamentoComandi.SuspendLayout();
            this.pnlHeads.SuspendLayout();
            this.panel1.SuspendLayout();
            this.pnlLic.SuspendLayout();
            this.pnlLicInt.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictSend
            // 
            this.pictSend.Image = ((System.Drawing.Image)(resources.GetObject("pictSend.Image")));
            this.pictSend.Location = new System.Drawing.Point(150, 0);
            this.pictSend.Name = "pictSend";
            this.pictSend.Size = new System.Drawing.Size(180, 65);
            this.pictSend.TabIndex = 35;
            this.pictSend.TabStop = false;
            // 
            // pnlAvanzamentoComandi
            // 
            this.pnlAvanzamentoComandi.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.pnlAvanzamentoComandi.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(94)))), ((int)(((byte)(102)))));
            this.pnlAvanzamentoComandi.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlAvanzamentoComandi.Controls.Add(this.pictSend);
            this.pnlAvanzamentoComandi.Location = new System.Drawing.Point(1, 126);
            this.pnlAvanzamentoComandi.Name = "pnlAvanzamentoComandi";
            this.pnlAvanzamentoComandi.Size = new System.Drawing.Size(466, 67);
            this.pnlAvanzamentoComandi.TabIndex = 59;
            this.pnlAvanzamentoComandi.Visible = false;
            // 
            // pnlHeads
            // 
            this.pnlHeads.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(94)))), ((int)(((byte)(102)))));
            this.pnlHeads.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlHeads.Controls.Add(this.btnE2);
            this.pnlHeads.Controls.Add(this.btnE1);
            this.pnlHeads.Controls.Add(this.wt_lblMainPath);
            this.pnlHeads.Controls.Add(this.btnClose);
            this.pnlHeads.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeads.Location = new System.Drawing.Point(0, 0);
            this.pnlHeads.Name = "pnlHeads";
            this.pnlHeads.Size = new System.Drawing.Size(479, 34);
            this.pnlHeads.TabIndex = 58;
            // 
            // btnE2
            // 
            this.btnE2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnE2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnE2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnE2.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(94)))), ((int)(((byte)(102)))));
            this.btnE2.FlatAppearance.BorderSize = 0;
            this.btnE2.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(94)))), ((int)(((byte)(102)))));
            this.btnE2.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(94)))), ((int)(((byte)(102)))));
            this.btnE2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnE2.ImageKey = "Pul-fg1-esci o annulla-0.jpg";
            this.btnE2.ImageList = this.btnList;
            this.btnE2.Location = new System.Drawing.Point(262, 2);
            this.btnE2.Name = "btnE2";
            this.btnE2.Size = new System.Drawing.Size(35, 27);
            this.btnE2.TabIndex = 4;
            this.wt_toolTip.SetToolTip(this.btnE2, "Errore GENERICO");
            this.btnE2.UseVisualStyleBackColor = false;
            this.btnE2.Visible = false;
            this.btnE2.Click += new System.EventHandler(this.btnE2_Click);
            // 
            // btnList
            // 
            this.btnList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("btnList.ImageStream")));
            this.btnList.TransparentColor = System.Drawing.Color.Transparent;
            this.btnList.Images.SetKeyName(0, "Pul-fg1-esci o annulla-00.jpg");
            this.btnList.Images.SetKeyName(1, "Pul-fg1-esci o annulla-0.jpg");
            this.btnList.Images.SetKeyName(2, "Pul-fg1-esci o annulla-1.jpg");
            this.btnList.Images.SetKeyName(3, "Pul-fg1-copy-0.jpg");
            this.btnList.Images.SetKeyName(4, "Pul-fg1-copy-1.jpg");
            this.btnList.Images.SetKeyName(5, "Pul-fg1-apri-00.jpg");
            this.btnList.Images.SetKeyName(6, "Pul-fg1-apri-0.jpg");
            this.btnList.Images.SetKeyName(7, "Pul-fg1-apri-1.jpg");
            // 
            // btnE1
            // 
            this.btnE1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnE1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnE1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnE1.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(94)))), ((int)(((byte)(102)))));
            this.btnE1.FlatAppearance.BorderSize = 0;
            this.btnE1.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(94)))), ((int)(((byte)(102)))));
            this.btnE1.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(94)))), ((int)(((byte)(102)))));
            this.btnE1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnE1.ImageKey = "Pul-fg1-esci o annulla-0.jpg";
            this.btnE1.ImageList = this.btnList;
            this.btnE1.Location = new System.Drawing.Point(221, 3);
            this.btnE1.Name = "btnE1";
            this.btnE1.Size = new System.Drawing.Size(35, 27);
            this.btnE1.TabIndex = 3;
            this.wt_toolTip.SetToolTip(this.btnE1, "Errore SQL");
            this.btnE1.UseVisualStyleBackColor = false;
            this.btnE1.Visible = false;
            this.btnE1.Click += new System.EventHandler(this.btnE1_Click);
            // 
            // wt_lblMainPath
            // 
            this.wt_lblMainPath.AutoSize = true;
            this.wt_lblMainPath.ForeColor = System.Drawing.Color.Gainsboro;
            this.wt_lblMainPath.Location = new System.Drawing.Point(3, 9);
            this.wt_lblMainPath.Name = "wt_lblMainPath";
            this.wt_lblMainPath.Size = new System.Drawing.Size(35, 13);
            this.wt_lblMainPath.TabIndex = 2;
            this.wt_lblMainPath.Text = "label1";
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnClose.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(94)))), ((int)(((byte)(102)))));
            this.btnClose.FlatAppearance.BorderSize = 0;
            this.btnClose.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(94)))), ((int)(((byte)(102)))));
            this.btnClose.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(94)))), ((int)(((byte)(102)))));
            this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClose.ImageKey = "Pul-fg1-esci o annulla-0.jpg";
            this.btnClose.ImageList = this.btnList;
            this.btnClose.Location = new System.Drawing.Point(440, 2);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(35, 27);
            this.btnClose.TabIndex = 0;
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            this.btnClose.MouseEnter += new System.EventHandler(this.btnClose_MouseEnter);
            this.btnClose.MouseLeave += new System.EventHandler(this.btnClose_MouseLeave);
            // 
            // btnCopy
            // 
            this.btnCopy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCopy.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnCopy.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnCopy.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(107)))), ((int)(((byte)(116)))), ((int)(((byte)(121)))));
            this.btnCopy.FlatAppearance.BorderSize = 0;
            this.btnCopy.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(107)))), ((int)(((byte)(116)))), ((int)(((byte)(121)))));
            this.btnCopy.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(107)))), ((int)(((byte)(116)))), ((int)(((byte)(121)))));
            this.btnCopy.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCopy.ImageKey = "Pul-fg1-copy-0.jpg";
            this.btnCopy.ImageList = this.btnList;
            this.btnCopy.Location = new System.Drawing.Point(440, 234);
            this.btnCopy.Name = "btnCopy";
            this.btnCopy.Size = new System.Drawing.Size(35, 27);
            this.btnCopy.TabIndex = 0;
            this.btnCopy.UseVisualStyleBackColor = false;
            this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
            this.btnCopy.MouseEnter += new System.EventHandler(this.btnCopy_MouseEnter);
            this.btnCopy.MouseLeave += new System.EventHandler(this.btnCopy_MouseLeave);
            // 
            // wt_lavoratore
            // 
            this.wt_lavoratore.WorkerReportsProgress = true;
            this.wt_lavoratore.DoWork += new System.ComponentModel.DoWorkEventHandler(this.wt_lavoratore_DoWork);
            this.wt_lavoratore.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.wt_lavoratore_ProgressChanged);
            this.wt_lavoratore.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.wt_lavoratore_RunWorkerCompleted);
            // 
            // wt_txt
            // 
            this.wt_txt.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.wt_txt.Location = new System.Drawing.Point(4, 263);
            this.wt_txt.Multiline = true;
            this.wt_txt.Name = "wt_txt";
            this.wt_txt.ReadOnly = true;
            this.wt_txt.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.wt_txt.Size = new System.Drawing.Size(472, 104);
            this.wt_txt.TabIndex = 60;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.pnlAvanzamentoComandi);
            this.panel1.Controls.Add(this.pnlLic);
            this.panel1.Controls.Add(this.btnMainPath);
            this.panel1.Controls.Add(this.wt_MainPath);
            this.panel1.Controls.Add(this.lblInfo);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Controls.Add(this.img);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Location = new System.Drawing.Point(4, 36);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(472, 195);
            this.panel1.TabIndex = 61;
            // 
            // pnlLic
            // 
            this.pnlLic.Controls.Add(this.rdOK);
            this.pnlLic.Controls.Add(this.rdCancel);
            this.pnlLic.Controls.Add(this.pnlLicInt);
            this.pnlLic.Location = new System.Drawing.Point(119, 3);
            this.pnlLic.Name = "pnlLic";
            this.pnlLic.Size = new System.Drawing.Size(348, 118);
            this.pnlLic.TabIndex = 10;
            // 
            // rdOK
            // 
            this.rdOK.AutoSize = true;
            this.rdOK.Location = new System.Drawing.Point(283, 98);
            this.rdOK.Name = "rdOK";
            this.rdOK.Size = new System.Drawing.Size(59, 17);
            this.rdOK.TabIndex = 10;
            this.rdOK.TabStop = true;
            this.rdOK.Text = "I Agree";
            this.rdOK.UseVisualStyleBackColor = true;
            this.rdOK.Click += new System.EventHandler(this.rdOK_Click);
            // 
            // rdCancel
            // 
            this.rdCancel.AutoSize = true;
            this.rdCancel.Location = new System.Drawing.Point(173, 98);
            this.rdCancel.Name = "rdCancel";
            this.rdCancel.Size = new System.Drawing.Size(92, 17);
            this.rdCancel.TabIndex = 10;
            this.rdCancel.TabStop = true;
            this.rdCancel.Text = "I do not Agree";
            this.rdCancel.UseVisualStyleBackColor = true;
            this.rdCancel.Click += new System.EventHandler(this.rdCancel_Click);
            // 
            // pnlLicInt
            // 
            this.pnlLicInt.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlLicInt.Controls.Add(this.wt_lic);
            this.pnlLicInt.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlLicInt.Location = new System.Drawing.Point(0, 0);
            this.pnlLicInt.Name = "pnlLicInt";
            this.pnlLicInt.Size = new System.Drawing.Size(348, 95);
            this.pnlLicInt.TabIndex = 9;
            // 
            // wt_lic
            // 
            this.wt_lic.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.wt_lic.Cursor = System.Windows.Forms.Cursors.Default;
            this.wt_lic.DetectUrls = false;
            this.wt_lic.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wt_lic.Location = new System.Drawing.Point(0, 0);
            this.wt_lic.Name = "wt_lic";
            this.wt_lic.ReadOnly = true;
            this.wt_lic.Size = new System.Drawing.Size(346, 93);
            this.wt_lic.TabIndex = 0;
            this.wt_lic.Text = resources.GetString("wt_lic.Text");
            // 
            // btnMainPath
            // 
            this.btnMainPath.AutoSize = true;
            this.btnMainPath.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnMainPath.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnMainPath.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(94)))), ((int)(((byte)(102)))));
            this.btnMainPath.FlatAppearance.BorderSize = 0;
            this.btnMainPath.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(94)))), ((int)(((byte)(102)))));
            this.btnMainPath.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(81)))), ((int)(((byte)(94)))), ((int)(((byte)(102)))));
            this.btnMainPath.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnMainPath.ImageKey = "(nessuno)";
            this.btnMainPath.Location = new System.Drawing.Point(433, 99);
            this.btnMainPath.Name = "btnMainPath";
            this.btnMainPath.Size = new System.Drawing.Size(30, 23);
            this.btnMainPath.TabIndex = 7;
            this.btnMainPath.Text = "...";
            this.btnMainPath.UseVisualStyleBackColor = false;
            this.btnMainPath.Visible = false;
            this.btnMainPath.Click += new System.EventHandler(this.btnMainPath_Click);
            // 
            // wt_MainPath
            // 
            this.wt_MainPath.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.wt_MainPath.Location = new System.Drawing.Point(127, 101);
            this.wt_MainPath.Name = "wt_MainPath";
            this.wt_MainPath.ReadOnly = true;
            this.wt_MainPath.Size = new System.Drawing.Size(304, 20);
            this.wt_MainPath.TabIndex = 8;
            this.wt_MainPath.Visible = false;
            // 
            // lblInfo
            // 
            this.lblInfo.BackColor = System.Drawing.Color.Transparent;
            this.lblInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInfo.Location = new System.Drawing.Point(127, 11);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(336, 80);
            this.lblInfo.TabIndex = 4;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(6, 123);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(459, 2);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            // 
            // img
            // 
            this.img.ImageIndex = 1;
            this.img.ImageList = this.imgList;
            this.img.Location = new System.Drawing.Point(5, 3);
            this.img.Name = "img";
            this.img.Size = new System.Drawing.Size(107, 132);
            this.img.TabIndex = 1;
            // 
            // imgList
            // 
            this.imgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgList.ImageStream")));
            this.imgList.TransparentColor = System.Drawing.Color.DeepPink;
            this.imgList.Images.SetKeyName(0, "Icon-fg3_Telenet.jpg");
            this.imgList.Images.SetKeyName(1, "Icon-fg3_Licenza.jpg");
            this.imgList.Images.SetKeyName(2, "Icon-fg3_Telenet_Aggiornamento_OK.jpg");
            this.imgList.Images.SetKeyName(3, "Icon-fg3_Telenet_Sincronizzazione.jpg");
            this.imgList.Images.SetKeyName(4, "Icon-fg3_Telenet_Verifica.jpg");
            this.imgList.Images.SetKeyName(5, "Icon-fg3_Telenet_Aggiornamento_Errore.jpg");
            this.imgList.Images.SetKeyName(6, "attenzione.jpg");
            this.imgList.Images.SetKeyName(7, "domanda.jpg");
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.btnNO);
            this.panel2.Controls.Add(this.btnEnd);
            this.panel2.Controls.Add(this.btnUpdate);
            this.panel2.Controls.Add(this.btnCloseApp);
            this.panel2.Controls.Add(this.btnYes);
            this.panel2.Location = new System.Drawing.Point(3, 128);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(467, 67);
            this.panel2.TabIndex = 2;
            // 
            // btnYes
            // 
            this.btnYes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnYes.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnYes.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnYes.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btnYes.FlatAppearance.BorderSize = 0;
            this.btnYes.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnYes.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.btnYes.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnYes.ImageKey = "yes_on.jpg";
            this.btnYes.ImageList = this.yesnoList;
            this.btnYes.Location = new System.Drawing.Point(365, 8);
            this.btnYes.Name = "btnYes";
            this.btnYes.Size = new System.Drawing.Size(98, 44);
            this.btnYes.TabIndex = 7;
            this.btnYes.UseVisualStyleBackColor = false;
            this.btnYes.Visible = false;
            this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
            this.btnYes.MouseEnter += new System.EventHandler(this.btnYes_MouseEnter);
            this.btnYes.MouseLeave += new System.EventHandler(this.btnYes_MouseLeave);
            // 
            // yesnoList
            // 
            this.yesnoList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("yesnoList.ImageStream")));
            this.yesnoList.TransparentColor = System.Drawing.Color.DeepPink;
            this.yesnoList.Images.SetKeyName(0, "no_off.jpg");
            this.yesnoList.Images.SetKeyName(1, "no_on.jpg");
            this.yesnoList.Images.SetKeyName(2, "no_on_verde.jpg");
            this.yesnoList.Images.SetKeyName(3, "Yes_off.jpg");
            this.yesnoList.Images.SetKeyName(4, "yes_on.jpg");
            this.yesnoList.Images.SetKeyName(5, "yes_on_verde.jpg");
            // 
            // btnNO
            // 
            this.btnNO.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnNO.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnNO.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnNO.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btnNO.FlatAppearance.BorderSize = 0;
            this.btnNO.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnNO.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.btnNO.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnNO.ImageKey = "no_on.jpg";
            this.btnNO.ImageList = this.yesnoList;
            this.btnNO.Location = new System.Drawing.Point(5, 8);
            this.btnNO.Name = "btnNO";
            this.btnNO.Size = new System.Drawing.Size(98, 44);
            this.btnNO.TabIndex = 7;
            this.btnNO.UseVisualStyleBackColor = false;
            this.btnNO.Visible = false;
            this.btnNO.Click += new System.EventHandler(this.btnNO_Click);
            this.btnNO.MouseEnter += new System.EventHandler(this.btnNO_MouseEnter);
            this.btnNO.MouseLeave += new System.EventHandler(this.btnNO_MouseLeave);
            // 
            // btnEnd
            // 
            this.btnEnd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEnd.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnEnd.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnEnd.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btnEnd.FlatAppearance.BorderSize = 0;
            this.btnEnd.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnEnd.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.btnEnd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnEnd.ImageKey = "Pul-fg3_Finish-0.jpg";
            this.btnEnd.ImageList = this.endList;
            this.btnEnd.Location = new System.Drawing.Point(365, 8);
            this.btnEnd.Name = "btnEnd";
            this.btnEnd.Size = new System.Drawing.Size(98, 44);
            this.btnEnd.TabIndex = 6;
            this.btnEnd.UseVisualStyleBackColor = false;
            this.btnEnd.Visible = false;
            this.btnEnd.Click += new System.EventHandler(this.btnClose_Click);
            this.btnEnd.MouseEnter += new System.EventHandler(this.btnEnd_MouseEnter);
            this.btnEnd.MouseLeave += new System.EventHandler(this.btnEnd_MouseLeave);
            // 
            // endList
            // 
            this.endList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("endList.ImageStream")));
            this.endList.TransparentColor = System.Drawing.Color.DeepPink;
            this.endList.Images.SetKeyName(0, "Pul-fg3_Finish-00.jpg");
            this.endList.Images.SetKeyName(1, "Pul-fg3_Finish-0.jpg");
            this.endList.Images.SetKeyName(2, "Pul-fg3_Finish-1.jpg");
            // 
            // btnUpdate
            // 
            this.btnUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnUpdate.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnUpdate.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnUpdate.Enabled = false;
            this.btnUpdate.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btnUpdate.FlatAppearance.BorderSize = 0;
            this.btnUpdate.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnUpdate.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.btnUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnUpdate.ImageKey = "Pul-fg3_Continue-0.jpg";
            this.btnUpdate.ImageList = this.continueList;
            this.btnUpdate.Location = new System.Drawing.Point(365, 8);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(98, 44);
            this.btnUpdate.TabIndex = 3;
            this.btnUpdate.UseVisualStyleBackColor = false;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            this.btnUpdate.MouseEnter += new System.EventHandler(this.btnUpdate_MouseEnter);
            this.btnUpdate.MouseLeave += new System.EventHandler(this.btnUpdate_MouseLeave);
            // 
            // continueList
            // 
            this.continueList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("continueList.ImageStream")));
            this.continueList.TransparentColor = System.Drawing.Color.DeepPink;
            this.continueList.Images.SetKeyName(0, "Pul-fg3_Continue-00.jpg");
            this.continueList.Images.SetKeyName(1, "Pul-fg3_Continue-0.jpg");
            this.continueList.Images.SetKeyName(2, "Pul-fg3_Continue-1.jpg");
            // 
            // btnCloseApp
            // 
            this.btnCloseApp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCloseApp.AutoSize = true;
            this.btnCloseApp.BackColor = System.Drawing.Color.Transparent;
            this.btnCloseApp.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnCloseApp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnCloseApp.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btnCloseApp.FlatAppearance.BorderSize = 0;
            this.btnCloseApp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnCloseApp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.btnCloseApp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCloseApp.ImageIndex = 1;
            this.btnCloseApp.ImageList = this.closeAppList;
            this.btnCloseApp.Location = new System.Drawing.Point(293, 4);
            this.btnCloseApp.Name = "btnCloseApp";
            this.btnCloseApp.Size = new System.Drawing.Size(168, 50);
            this.btnCloseApp.TabIndex = 5;
            this.btnCloseApp.UseVisualStyleBackColor = false;
            this.btnCloseApp.Visible = false;
            this.btnCloseApp.Click += new System.EventHandler(this.btnCloseApp_Click);
            this.btnCloseApp.MouseEnter += new System.EventHandler(this.btnCloseApp_MouseEnter);
            this.btnCloseApp.MouseLeave += new System.EventHandler(this.btnCloseApp_MouseLeave);
            // 
            // closeAppList
            // 
            this.closeAppList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("closeAppList.ImageStream")));
            this.closeAppList.TransparentColor = System.Drawing.Color.DeepPink;
            this.closeAppList.Images.SetKeyName(0, "Pul-fg3_Close_Telenet-00.jpg");
            this.closeAppList.Images.SetKeyName(1, "Pul-fg3_Close_Telenet-0.jpg");
            this.closeAppList.Images.SetKeyName(2, "Pul-fg3_Close_Telenet-1.jpg");
            // 
            // Main_Updater
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(107)))), ((int)(((byte)(116)))), ((int)(((byte)(121)))));
            this.ClientSize = new System.Drawing.Size(479, 369);
            this.ControlBox = false;
            this.Controls.Add(this.pnlHeads);
            this.Controls.Add(this.wt_txt);
            this.Controls.Add(this.btnCopy);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Main_Updater";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "....";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.pictSend)).EndInit();
            this.pnlAvanzamentoComandi.ResumeLayout(false);
            this.pnlHeads.ResumeLayout(false);
            this.pnlHeads.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.pnlLic.ResumeLayout(false);
            this.pnlLic.PerformLayout();
            this.pnlLicInt.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox pictSend;
        private System.Windows.Forms.Panel pnlAvanzamentoComandi;

        private System.Windows.Forms.Panel pnlHeads;

        private System.ComponentModel.BackgroundWorker wt_lavoratore;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.ImageList btnList;
        private System.Windows.Forms.Button btnCopy;
        private System.Windows.Forms.FolderBrowserDialog foldBrowserDlg;
        private System.Windows.Forms.TextBox wt_txt;
        private System.Windows.Forms.Label wt_lblMainPath;
        private System.Windows.Forms.ToolTip wt_toolTip;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnUpdate;
        private System.Windows.Forms.ImageList imgList;
        private System.Windows.Forms.Label img;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button btnCloseApp;
        private System.Windows.Forms.ImageList closeAppList;
        private System.Windows.Forms.Button btnMainPath;
        private System.Windows.Forms.TextBox wt_MainPath;
        private System.Windows.Forms.ImageList continueList;
        private System.Windows.Forms.Panel pnlLicInt;
        private System.Windows.Forms.RichTextBox wt_lic;
        private System.Windows.Forms.Panel pnlLic;
        private System.Windows.Forms.RadioButton rdCancel;
        private System.Windows.Forms.RadioButton rdOK;
        private System.Windows.Forms.Button btnEnd;
        private System.Windows.Forms.ImageList endList;
        private System.Windows.Forms.Button btnE2;
        private System.Windows.Forms.Button btnE1;
        private System.Windows.Forms.Button btnNO;
        private System.Windows.Forms.ImageList yesnoList;
        private System.Windows.Forms.Button btnYes;
    }
}
