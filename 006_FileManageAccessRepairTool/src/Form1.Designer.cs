namespace FileManageAccessRepairTool
{
    partial class Form1
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox oldAccessText;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox newAccessText;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBoxFileDir;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox textBoxNew;
        private System.Windows.Forms.Button buttonFileImport;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox textBoxDATABASE;
        private System.Windows.Forms.TextBox textBoxYEAR;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox textBoxACCOUNT;
        private System.Windows.Forms.Button button2;

        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.oldAccessText = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.newAccessText = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxFileDir = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.textBoxNew = new System.Windows.Forms.TextBox();
            this.buttonFileImport = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.textBoxDATABASE = new System.Windows.Forms.TextBox();
            this.textBoxYEAR = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.textBoxACCOUNT = new System.Windows.Forms.TextBox();
            this.button2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(26, 28);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(127, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "老Access数据库路径";
            // 
            // oldAccessText
            // 
            this.oldAccessText.Location = new System.Drawing.Point(170, 19);
            this.oldAccessText.Margin = new System.Windows.Forms.Padding(2);
            this.oldAccessText.Name = "oldAccessText";
            this.oldAccessText.Size = new System.Drawing.Size(521, 21);
            this.oldAccessText.TabIndex = 1;
            this.oldAccessText.Text = "D:\\U8SOFT\\FileManager\\UFFileManagerServices\\UfFileManager.mdb";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(28, 85);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(127, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "新Access数据库路径";
            // 
            // newAccessText
            // 
            this.newAccessText.Location = new System.Drawing.Point(170, 76);
            this.newAccessText.Margin = new System.Windows.Forms.Padding(2);
            this.newAccessText.Name = "newAccessText";
            this.newAccessText.Size = new System.Drawing.Size(521, 21);
            this.newAccessText.TabIndex = 3;
            this.newAccessText.Text = "E:\\U8SOFT\\FileManager\\UFFileManagerServices\\UfFileManager.mdb";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(611, 121);
            this.button1.Margin = new System.Windows.Forms.Padding(2);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(80, 30);
            this.button1.TabIndex = 4;
            this.button1.Text = "开始导入";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(28, 200);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(163, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "根据文件重新的生成库信息";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(28, 233);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(114, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "原Access文件路径";
            // 
            // textBoxFileDir
            // 
            this.textBoxFileDir.Location = new System.Drawing.Point(170, 230);
            this.textBoxFileDir.Name = "textBoxFileDir";
            this.textBoxFileDir.Size = new System.Drawing.Size(521, 21);
            this.textBoxFileDir.TabIndex = 7;
            this.textBoxFileDir.Text = "E:\\U8SOFT\\FileManager\\UFFileManagerServices\\Accessories";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(30, 293);
            this.label5.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(127, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "新Access数据库路径";
            // 
            // textBoxNew
            // 
            this.textBoxNew.Location = new System.Drawing.Point(170, 293);
            this.textBoxNew.Name = "textBoxNew";
            this.textBoxNew.Size = new System.Drawing.Size(521, 21);
            this.textBoxNew.TabIndex = 9;
            this.textBoxNew.Text = "E:\\U8SOFT\\FileManager\\UFFileManagerServices\\UfFileManager.mdb";
            // 
            // buttonFileImport
            // 
            this.buttonFileImport.Location = new System.Drawing.Point(573, 339);
            this.buttonFileImport.Name = "buttonFileImport";
            this.buttonFileImport.Size = new System.Drawing.Size(118, 23);
            this.buttonFileImport.TabIndex = 10;
            this.buttonFileImport.Text = "开始文件信息导入";
            this.buttonFileImport.UseVisualStyleBackColor = true;
            this.buttonFileImport.Click += new System.EventHandler(this.buttonFileImport_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(30, 397);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(70, 13);
            this.label6.TabIndex = 11;
            this.label6.Text = "DATABASE:";
            // 
            // textBoxDATABASE
            // 
            this.textBoxDATABASE.Location = new System.Drawing.Point(95, 388);
            this.textBoxDATABASE.Name = "textBoxDATABASE";
            this.textBoxDATABASE.Size = new System.Drawing.Size(125, 21);
            this.textBoxDATABASE.TabIndex = 12;
            this.textBoxDATABASE.Text = "(default)@001";
            // 
            // textBoxYEAR
            // 
            this.textBoxYEAR.Location = new System.Drawing.Point(310, 388);
            this.textBoxYEAR.Name = "textBoxYEAR";
            this.textBoxYEAR.Size = new System.Drawing.Size(133, 21);
            this.textBoxYEAR.TabIndex = 13;
            this.textBoxYEAR.Text = "2020";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(240, 397);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(46, 13);
            this.label7.TabIndex = 14;
            this.label7.Text = "年份：";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(32, 459);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(63, 13);
            this.label8.TabIndex = 15;
            this.label8.Text = "ACCOUNT:";
            // 
            // textBoxACCOUNT
            // 
            this.textBoxACCOUNT.Location = new System.Drawing.Point(95, 449);
            this.textBoxACCOUNT.Name = "textBoxACCOUNT";
            this.textBoxACCOUNT.Size = new System.Drawing.Size(125, 21);
            this.textBoxACCOUNT.TabIndex = 16;
            this.textBoxACCOUNT.Text = "001";
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(326, 447);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 17;
            this.button2.Text = "同步主表ID到字表";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(714, 669);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.textBoxACCOUNT);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.textBoxYEAR);
            this.Controls.Add(this.textBoxDATABASE);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.buttonFileImport);
            this.Controls.Add(this.textBoxNew);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.textBoxFileDir);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.newAccessText);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.oldAccessText);
            this.Controls.Add(this.label1);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "Form1";
            this.Text = "文件服务器Access表修复工具";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
