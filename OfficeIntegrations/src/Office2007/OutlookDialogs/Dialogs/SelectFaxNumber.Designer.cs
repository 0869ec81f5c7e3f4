namespace Office2007.OutlookDialogs.Dialogs
{
    partial class SelectFaxNumber
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.rbFaxNumberOne = new System.Windows.Forms.RadioButton();
            this.rbFaxNumberTwo = new System.Windows.Forms.RadioButton();
            this.rbFaxNumberThree = new System.Windows.Forms.RadioButton();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnSend = new System.Windows.Forms.Button();
            this.lblSelectFaxNumber = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // rbFaxNumberOne
            // 
            this.rbFaxNumberOne.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbFaxNumberOne.Location = new System.Drawing.Point(27, 56);
            this.rbFaxNumberOne.Name = "rbFaxNumberOne";
            this.rbFaxNumberOne.Size = new System.Drawing.Size(520, 18);
            this.rbFaxNumberOne.TabIndex = 0;
            this.rbFaxNumberOne.TabStop = true;
            this.rbFaxNumberOne.UseVisualStyleBackColor = true;
            this.rbFaxNumberOne.Visible = false;
            // 
            // rbFaxNumberTwo
            // 
            this.rbFaxNumberTwo.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbFaxNumberTwo.Location = new System.Drawing.Point(27, 86);
            this.rbFaxNumberTwo.Name = "rbFaxNumberTwo";
            this.rbFaxNumberTwo.Size = new System.Drawing.Size(520, 18);
            this.rbFaxNumberTwo.TabIndex = 1;
            this.rbFaxNumberTwo.TabStop = true;
            this.rbFaxNumberTwo.UseVisualStyleBackColor = true;
            this.rbFaxNumberTwo.Visible = false;
            // 
            // rbFaxNumberThree
            // 
            this.rbFaxNumberThree.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbFaxNumberThree.Location = new System.Drawing.Point(27, 115);
            this.rbFaxNumberThree.Name = "rbFaxNumberThree";
            this.rbFaxNumberThree.Size = new System.Drawing.Size(520, 18);
            this.rbFaxNumberThree.TabIndex = 2;
            this.rbFaxNumberThree.TabStop = true;
            this.rbFaxNumberThree.UseVisualStyleBackColor = true;
            this.rbFaxNumberThree.Visible = false;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(479, 271);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnSend
            // 
            this.btnSend.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnSend.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSend.Location = new System.Drawing.Point(398, 271);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(75, 23);
            this.btnSend.TabIndex = 4;
            this.btnSend.Text = "Send Fax";
            this.btnSend.UseVisualStyleBackColor = true;
            // 
            // lblSelectFaxNumber
            // 
            this.lblSelectFaxNumber.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSelectFaxNumber.Location = new System.Drawing.Point(24, 11);
            this.lblSelectFaxNumber.Name = "lblSelectFaxNumber";
            this.lblSelectFaxNumber.Size = new System.Drawing.Size(520, 13);
            this.lblSelectFaxNumber.TabIndex = 5;
            this.lblSelectFaxNumber.Text = "label1";
            // 
            // SelectFaxNumber
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblSelectFaxNumber);
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.rbFaxNumberThree);
            this.Controls.Add(this.rbFaxNumberTwo);
            this.Controls.Add(this.rbFaxNumberOne);
            this.Name = "SelectFaxNumber";
            this.Size = new System.Drawing.Size(560, 300);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.RadioButton rbFaxNumberOne;
        private System.Windows.Forms.RadioButton rbFaxNumberTwo;
        private System.Windows.Forms.RadioButton rbFaxNumberThree;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnSend;
        private System.Windows.Forms.Label lblSelectFaxNumber;
    }
}
