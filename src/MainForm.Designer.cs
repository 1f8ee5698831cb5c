namespace CrmDiagTool2011
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.textReportCheckBox = new System.Windows.Forms.CheckBox();
            this.htmlReportCheckBox = new System.Windows.Forms.CheckBox();
            this.generateButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textReportCheckBox
            // 
            this.textReportCheckBox.AutoSize = true;
            this.textReportCheckBox.Checked = true;
            this.textReportCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.textReportCheckBox.Location = new System.Drawing.Point(12, 12);
            this.textReportCheckBox.Name = "textReportCheckBox";
            this.textReportCheckBox.Size = new System.Drawing.Size(83, 17);
            this.textReportCheckBox.TabIndex = 0;
            this.textReportCheckBox.Text = "Text report";
            this.textReportCheckBox.UseVisualStyleBackColor = true;
            // 
            // htmlReportCheckBox
            // 
            this.htmlReportCheckBox.AutoSize = true;
            this.htmlReportCheckBox.Checked = true;
            this.htmlReportCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.htmlReportCheckBox.Location = new System.Drawing.Point(12, 35);
            this.htmlReportCheckBox.Name = "htmlReportCheckBox";
            this.htmlReportCheckBox.Size = new System.Drawing.Size(88, 17);
            this.htmlReportCheckBox.TabIndex = 1;
            this.htmlReportCheckBox.Text = "HTML report";
            this.htmlReportCheckBox.UseVisualStyleBackColor = true;
            // 
            // generateButton
            // 
            this.generateButton.Location = new System.Drawing.Point(12, 64);
            this.generateButton.Name = "generateButton";
            this.generateButton.Size = new System.Drawing.Size(120, 25);
            this.generateButton.TabIndex = 2;
            this.generateButton.Text = "Generate report";
            this.generateButton.UseVisualStyleBackColor = true;
            this.generateButton.Click += new System.EventHandler(this.generateButton_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 101);
            this.Controls.Add(this.textReportCheckBox);
            this.Controls.Add(this.htmlReportCheckBox);
            this.Controls.Add(this.generateButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Text = "CRM 2011 Diagnostic Tool";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox textReportCheckBox;
        private System.Windows.Forms.CheckBox htmlReportCheckBox;
        private System.Windows.Forms.Button generateButton;
    }
}
