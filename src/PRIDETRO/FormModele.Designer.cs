namespace PRIDETRO
{
    partial class FormModele
    {
        /// <summary>
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur Windows Form

        /// <summary>
        ///Méthode requise pour la prise en charge du concepteur - ne modifiez pas
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormModele));
            this.coleurDeFondToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.couleurDuFondTransparentToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.personaliséToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuItemfont = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuItemSupprimer = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.StripMenuItemLibelleAffichage = new System.Windows.Forms.ToolStripMenuItem();
            this.panelModele = new System.Windows.Forms.Panel();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.groupBoxModele = new System.Windows.Forms.GroupBox();
            this.txtFond = new System.Windows.Forms.TextBox();
            this.textBoxNom = new System.Windows.Forms.TextBox();
            this.labelNom = new System.Windows.Forms.Label();
            this.buttonSupprimer = new System.Windows.Forms.Button();
            this.lblOrientation = new System.Windows.Forms.Label();
            this.buttonAnnuler = new System.Windows.Forms.Button();
            this.buttonCreation = new System.Windows.Forms.Button();
            this.dataGridViewInfos = new System.Windows.Forms.ListView();
            this.cboOrientation = new System.Windows.Forms.ComboBox();
            this.btnFond = new System.Windows.Forms.Button();
            this.labelFond = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.pictureBoxQRCode = new PelneliaPrintBadges.usrInteractiveControl();
            this.pictureBoxPhoto = new PelneliaPrintBadges.usrInteractiveControl();
            this.centrerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.centerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gaucheToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.droiteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.panelModele.SuspendLayout();
            this.groupBoxModele.SuspendLayout();
            this.SuspendLayout();
            // 
            // coleurDeFondToolStripMenuItem
            // 
            this.coleurDeFondToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.couleurDuFondTransparentToolStripMenuItem1,
            this.personaliséToolStripMenuItem});
            this.coleurDeFondToolStripMenuItem.Name = "coleurDeFondToolStripMenuItem";
            this.coleurDeFondToolStripMenuItem.Size = new System.Drawing.Size(219, 22);
            this.coleurDeFondToolStripMenuItem.Text = "Changer la couleur du fond";
            // 
            // couleurDuFondTransparentToolStripMenuItem1
            // 
            this.couleurDuFondTransparentToolStripMenuItem1.Name = "couleurDuFondTransparentToolStripMenuItem1";
            this.couleurDuFondTransparentToolStripMenuItem1.Size = new System.Drawing.Size(144, 22);
            this.couleurDuFondTransparentToolStripMenuItem1.Text = "Transparent";
            this.couleurDuFondTransparentToolStripMenuItem1.Click += new System.EventHandler(this.couleurDuFondTransparentToolStripMenuItem1_Click);
            // 
            // personaliséToolStripMenuItem
            // 
            this.personaliséToolStripMenuItem.Name = "personaliséToolStripMenuItem";
            this.personaliséToolStripMenuItem.Size = new System.Drawing.Size(144, 22);
            this.personaliséToolStripMenuItem.Text = "personnaliser";
            this.personaliséToolStripMenuItem.Click += new System.EventHandler(this.personaliséToolStripMenuItem_Click);
            // 
            // MenuItemfont
            // 
            this.MenuItemfont.Name = "MenuItemfont";
            this.MenuItemfont.Size = new System.Drawing.Size(219, 22);
            this.MenuItemfont.Text = "Changer la police";
            this.MenuItemfont.Click += new System.EventHandler(this.MenuItemfont_Click);
            // 
            // MenuItemSupprimer
            // 
            this.MenuItemSupprimer.Name = "MenuItemSupprimer";
            this.MenuItemSupprimer.Size = new System.Drawing.Size(219, 22);
            this.MenuItemSupprimer.Text = "Supprimer";
            this.MenuItemSupprimer.Click += new System.EventHandler(this.MenuItemSupprimer_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuItemfont,
            this.coleurDeFondToolStripMenuItem,
            this.StripMenuItemLibelleAffichage,
            this.MenuItemSupprimer,
            this.centrerToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.helpProvider1.SetShowHelp(this.contextMenuStrip1, true);
            this.contextMenuStrip1.Size = new System.Drawing.Size(220, 136);
            // 
            // StripMenuItemLibelleAffichage
            // 
            this.StripMenuItemLibelleAffichage.Name = "StripMenuItemLibelleAffichage";
            this.StripMenuItemLibelleAffichage.Size = new System.Drawing.Size(219, 22);
            this.StripMenuItemLibelleAffichage.Text = "Ne pas afficher le libellé";
            this.StripMenuItemLibelleAffichage.Click += new System.EventHandler(this.StripMenuItemLibelleAffichage_Click);
            // 
            // panelModele
            // 
            this.panelModele.AllowDrop = true;
            this.panelModele.BackColor = System.Drawing.Color.White;
            this.panelModele.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panelModele.Controls.Add(this.pictureBoxQRCode);
            this.panelModele.Controls.Add(this.pictureBoxPhoto);
            this.panelModele.Location = new System.Drawing.Point(18, 34);
            this.panelModele.Name = "panelModele";
            this.helpProvider1.SetShowHelp(this.panelModele, true);
            this.panelModele.Size = new System.Drawing.Size(340, 211);
            this.panelModele.TabIndex = 191;
            this.panelModele.DragDrop += new System.Windows.Forms.DragEventHandler(this.panelModele_DragDrop);
            this.panelModele.DragEnter += new System.Windows.Forms.DragEventHandler(this.panelModele_DragEnter);
            this.panelModele.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelModele_MouseMove);
            // 
            // helpProvider1
            // 
            this.helpProvider1.HelpNamespace = "1036.chm";
            // 
            // groupBoxModele
            // 
            this.groupBoxModele.Controls.Add(this.panelModele);
            this.groupBoxModele.ForeColor = System.Drawing.Color.White;
            this.groupBoxModele.Location = new System.Drawing.Point(356, 28);
            this.groupBoxModele.Name = "groupBoxModele";
            this.helpProvider1.SetShowHelp(this.groupBoxModele, true);
            this.groupBoxModele.Size = new System.Drawing.Size(375, 388);
            this.groupBoxModele.TabIndex = 307;
            this.groupBoxModele.TabStop = false;
            this.groupBoxModele.Text = "Apercu du Badge";
            // 
            // txtFond
            // 
            this.txtFond.Enabled = false;
            this.txtFond.Location = new System.Drawing.Point(21, 346);
            this.txtFond.Name = "txtFond";
            this.helpProvider1.SetShowHelp(this.txtFond, true);
            this.txtFond.Size = new System.Drawing.Size(288, 20);
            this.txtFond.TabIndex = 311;
            this.txtFond.TextChanged += new System.EventHandler(this.txtFond_TextChanged);
            // 
            // textBoxNom
            // 
            this.textBoxNom.Location = new System.Drawing.Point(21, 30);
            this.textBoxNom.Name = "textBoxNom";
            this.helpProvider1.SetShowHelp(this.textBoxNom, true);
            this.textBoxNom.Size = new System.Drawing.Size(321, 20);
            this.textBoxNom.TabIndex = 320;
            this.textBoxNom.TextChanged += new System.EventHandler(this.textBoxNom_TextChanged);
            // 
            // labelNom
            // 
            this.labelNom.AutoSize = true;
            this.labelNom.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.labelNom.ForeColor = System.Drawing.Color.White;
            this.labelNom.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelNom.Location = new System.Drawing.Point(18, 10);
            this.labelNom.Name = "labelNom";
            this.helpProvider1.SetShowHelp(this.labelNom, true);
            this.labelNom.Size = new System.Drawing.Size(81, 13);
            this.labelNom.TabIndex = 319;
            this.labelNom.Text = "Nom du modèle";
            // 
            // buttonSupprimer
            // 
            this.buttonSupprimer.BackColor = System.Drawing.Color.Red;
            this.buttonSupprimer.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonSupprimer.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonSupprimer.Location = new System.Drawing.Point(518, 435);
            this.buttonSupprimer.Name = "buttonSupprimer";
            this.helpProvider1.SetShowHelp(this.buttonSupprimer, true);
            this.buttonSupprimer.Size = new System.Drawing.Size(103, 32);
            this.buttonSupprimer.TabIndex = 322;
            this.buttonSupprimer.Text = "Supprimer";
            this.buttonSupprimer.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonSupprimer.UseVisualStyleBackColor = false;
            this.buttonSupprimer.Click += new System.EventHandler(this.buttonSupprimer_Click);
            // 
            // lblOrientation
            // 
            this.lblOrientation.AutoSize = true;
            this.lblOrientation.ForeColor = System.Drawing.Color.White;
            this.lblOrientation.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblOrientation.Location = new System.Drawing.Point(19, 377);
            this.lblOrientation.Name = "lblOrientation";
            this.helpProvider1.SetShowHelp(this.lblOrientation, true);
            this.lblOrientation.Size = new System.Drawing.Size(58, 13);
            this.lblOrientation.TabIndex = 318;
            this.lblOrientation.Text = "Orientation";
            // 
            // buttonAnnuler
            // 
            this.buttonAnnuler.BackColor = System.Drawing.Color.Red;
            this.buttonAnnuler.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonAnnuler.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonAnnuler.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonAnnuler.Location = new System.Drawing.Point(624, 435);
            this.buttonAnnuler.Name = "buttonAnnuler";
            this.helpProvider1.SetShowHelp(this.buttonAnnuler, true);
            this.buttonAnnuler.Size = new System.Drawing.Size(103, 32);
            this.buttonAnnuler.TabIndex = 306;
            this.buttonAnnuler.Text = "Quitter";
            this.buttonAnnuler.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonAnnuler.UseVisualStyleBackColor = false;
            // 
            // buttonCreation
            // 
            this.buttonCreation.BackColor = System.Drawing.Color.Red;
            this.buttonCreation.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonCreation.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonCreation.Location = new System.Drawing.Point(412, 435);
            this.buttonCreation.Name = "buttonCreation";
            this.helpProvider1.SetShowHelp(this.buttonCreation, true);
            this.buttonCreation.Size = new System.Drawing.Size(103, 32);
            this.buttonCreation.TabIndex = 321;
            this.buttonCreation.Text = "Enregistrer";
            this.buttonCreation.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonCreation.UseVisualStyleBackColor = false;
            this.buttonCreation.Click += new System.EventHandler(this.buttonCreation_Click);
            // 
            // dataGridViewInfos
            // 
            this.dataGridViewInfos.CheckBoxes = true;
            this.dataGridViewInfos.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.dataGridViewInfos.Location = new System.Drawing.Point(21, 56);
            this.dataGridViewInfos.Name = "dataGridViewInfos";
            this.helpProvider1.SetShowHelp(this.dataGridViewInfos, true);
            this.dataGridViewInfos.Size = new System.Drawing.Size(321, 261);
            this.dataGridViewInfos.TabIndex = 316;
            this.dataGridViewInfos.UseCompatibleStateImageBehavior = false;
            this.dataGridViewInfos.View = System.Windows.Forms.View.List;
            this.dataGridViewInfos.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.dataGridViewInfos_ItemCheck);
            this.dataGridViewInfos.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dataGridViewInfos_MouseDown);
            this.dataGridViewInfos.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dataGridViewInfos_MouseDown);
            // 
            // cboOrientation
            // 
            this.cboOrientation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboOrientation.FormattingEnabled = true;
            this.cboOrientation.Items.AddRange(new object[] {
            "Paysage",
            "Portrait"});
            this.cboOrientation.Location = new System.Drawing.Point(22, 395);
            this.cboOrientation.Name = "cboOrientation";
            this.helpProvider1.SetShowHelp(this.cboOrientation, true);
            this.cboOrientation.Size = new System.Drawing.Size(287, 21);
            this.cboOrientation.TabIndex = 317;
            this.cboOrientation.SelectedIndexChanged += new System.EventHandler(this.cboOrientation_SelectedIndexChanged);
            // 
            // btnFond
            // 
            this.btnFond.BackColor = System.Drawing.Color.Red;
            this.btnFond.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnFond.BackgroundImage")));
            this.btnFond.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnFond.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnFond.ForeColor = System.Drawing.Color.White;
            this.btnFond.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnFond.Location = new System.Drawing.Point(311, 343);
            this.btnFond.Name = "btnFond";
            this.helpProvider1.SetShowHelp(this.btnFond, true);
            this.btnFond.Size = new System.Drawing.Size(28, 26);
            this.btnFond.TabIndex = 313;
            this.btnFond.UseVisualStyleBackColor = false;
            this.btnFond.Click += new System.EventHandler(this.btnFond_Click);
            // 
            // labelFond
            // 
            this.labelFond.AutoSize = true;
            this.labelFond.ForeColor = System.Drawing.Color.White;
            this.labelFond.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelFond.Location = new System.Drawing.Point(19, 328);
            this.labelFond.Name = "labelFond";
            this.helpProvider1.SetShowHelp(this.labelFond, true);
            this.labelFond.Size = new System.Drawing.Size(101, 13);
            this.labelFond.TabIndex = 309;
            this.labelFond.Text = "Sélectionner le fond";
            // 
            // timer1
            // 
            this.timer1.Interval = 500;
            // 
            // pictureBoxQRCode
            // 
            this.pictureBoxQRCode.BackColor = System.Drawing.Color.Gray;
            this.pictureBoxQRCode.Location = new System.Drawing.Point(3, 98);
            this.pictureBoxQRCode.Name = "pictureBoxQRCode";
            this.pictureBoxQRCode.Size = new System.Drawing.Size(110, 110);
            this.pictureBoxQRCode.TabIndex = 4;
            // 
            // pictureBoxPhoto
            // 
            this.pictureBoxPhoto.BackColor = System.Drawing.Color.Gray;
            this.pictureBoxPhoto.Location = new System.Drawing.Point(212, 3);
            this.pictureBoxPhoto.Name = "pictureBoxPhoto";
            this.pictureBoxPhoto.Size = new System.Drawing.Size(125, 125);
            this.pictureBoxPhoto.TabIndex = 3;
            // 
            // centrerToolStripMenuItem
            // 
            this.centrerToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.centerToolStripMenuItem,
            this.gaucheToolStripMenuItem,
            this.droiteToolStripMenuItem});
            this.centrerToolStripMenuItem.Name = "centrerToolStripMenuItem";
            this.centrerToolStripMenuItem.Size = new System.Drawing.Size(219, 22);
            this.centrerToolStripMenuItem.Text = "Alignement";
            // 
            // centerToolStripMenuItem
            // 
            this.centerToolStripMenuItem.Name = "centerToolStripMenuItem";
            this.centerToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.centerToolStripMenuItem.Text = "Centré";
            this.centerToolStripMenuItem.Click += new System.EventHandler(this.centerToolStripMenuItem_Click);
            // 
            // gaucheToolStripMenuItem
            // 
            this.gaucheToolStripMenuItem.Name = "gaucheToolStripMenuItem";
            this.gaucheToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.gaucheToolStripMenuItem.Text = "Gauche";
            this.gaucheToolStripMenuItem.Click += new System.EventHandler(this.gaucheToolStripMenuItem_Click);
            // 
            // droiteToolStripMenuItem
            // 
            this.droiteToolStripMenuItem.Name = "droiteToolStripMenuItem";
            this.droiteToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.droiteToolStripMenuItem.Text = "Droite";
            this.droiteToolStripMenuItem.Click += new System.EventHandler(this.droiteToolStripMenuItem_Click);
            // 
            // FormModele
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(752, 479);
            this.ControlBox = false;
            this.Controls.Add(this.groupBoxModele);
            this.Controls.Add(this.txtFond);
            this.Controls.Add(this.textBoxNom);
            this.Controls.Add(this.labelNom);
            this.Controls.Add(this.buttonSupprimer);
            this.Controls.Add(this.lblOrientation);
            this.Controls.Add(this.buttonAnnuler);
            this.Controls.Add(this.buttonCreation);
            this.Controls.Add(this.dataGridViewInfos);
            this.Controls.Add(this.cboOrientation);
            this.Controls.Add(this.btnFond);
            this.Controls.Add(this.labelFond);
            this.ForeColor = System.Drawing.Color.White;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormModele";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FormModele";
            this.Load += new System.EventHandler(this.FormModele_Load);
            this.contextMenuStrip1.ResumeLayout(false);
            this.panelModele.ResumeLayout(false);
            this.groupBoxModele.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ToolStripMenuItem coleurDeFondToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem couleurDuFondTransparentToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem personaliséToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem MenuItemfont;
        private System.Windows.Forms.ToolStripMenuItem MenuItemSupprimer;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem StripMenuItemLibelleAffichage;
        private System.Windows.Forms.HelpProvider helpProvider1;
        private System.Windows.Forms.Panel panelModele;
        private System.Windows.Forms.GroupBox groupBoxModele;
        private System.Windows.Forms.TextBox txtFond;
        private System.Windows.Forms.TextBox textBoxNom;
        private System.Windows.Forms.Label labelNom;
        private System.Windows.Forms.Button buttonSupprimer;
        private System.Windows.Forms.Label lblOrientation;
        private System.Windows.Forms.Button buttonAnnuler;
        private System.Windows.Forms.Button buttonCreation;
        private System.Windows.Forms.ListView dataGridViewInfos;
        private System.Windows.Forms.ComboBox cboOrientation;
        private System.Windows.Forms.Button btnFond;
        private System.Windows.Forms.Label labelFond;
        private System.Windows.Forms.Timer timer1;
        private PelneliaPrintBadges.usrInteractiveControl pictureBoxPhoto;
        private PelneliaPrintBadges.usrInteractiveControl pictureBoxQRCode;
        private System.Windows.Forms.ToolStripMenuItem centrerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem centerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem gaucheToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem droiteToolStripMenuItem;
        #endregion
    }
}
