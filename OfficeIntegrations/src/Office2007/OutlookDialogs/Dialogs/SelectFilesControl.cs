/*
 * Shows a mail item's attachments in a checkable list, with three radio options for what to send:
 * the e-mail with its attachments, the e-mail only, or the attachments only. A caller fills the
 * list through AddAttachments and then reads the choice through Option and GetAttachments, usually
 * once the Next button has raised onNext. The radio buttons and the list keep each other in step.
 * Choosing e-mail only saves which rows were checked, clears them and disables the list, and
 * another option restores those rows. Unchecking the last checked row switches to e-mail only.
 */
using AddinUtils;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Office2007.OutlookDialogs.Dialogs
{
    public class SelectFilesControl : UserControl
    {
        private bool _currentlyShown = false;

        /// <summary>
        /// Called by the Next button with no null check, so it must be assigned before the user can
        /// click Next.
        /// </summary>
        public Action onNext;

        private IContainer components;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Label lblSubText2;
        private System.Windows.Forms.RadioButton rbAttachments;
        private System.Windows.Forms.RadioButton rbEmail;
        private System.Windows.Forms.RadioButton rbEmailAndAttachment;
        private System.Windows.Forms.Label lblAttachments;
        private System.Windows.Forms.ListView lwAttachments;
        private System.Windows.Forms.ColumnHeader Filename;
        private System.Windows.Forms.ColumnHeader columnSize;
        private System.Windows.Forms.Label lblQuestion;
        private System.Windows.Forms.Label labelHeader;

        public bool CurrentlyShown
        {
            get
            {
                return _currentlyShown;
            }
            set
            {
                _currentlyShown = value;
            }
        }

        /// <summary>
        /// Maps the selected radio button to 1 for e-mail and attachments, 2 for e-mail only and 3
        /// for attachments only, or 0 when none is checked.
        /// </summary>
        public int Option
        {
            get
            {
                if (rbEmailAndAttachment.Checked)
                {
                    return 1;
                }
                else
                {
                    if (rbEmail.Checked)
                    {
                        return 2;
                    }
                    else
                    {
                        if (rbAttachments.Checked)
                        {
                            return 3;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Row positions that were checked when e-mail only was chosen, kept so another option can
        /// re-check the same rows.
        /// </summary>
        private List<int> _previouslyCheckedIndices = new List<int>();

        public SelectFilesControl()
        {
            this.InitializeComponent();
            // This already raises RadioButtonCheckedChange, which is wired in InitializeComponent.
            // With the list still empty, it only enables the list.
            rbAttachments.Checked = true;
            this.labelHeader.Text = ConstStrings.TXT_HEADER;
            this.btnNext.Text = ConstStrings.BTN_NEXT;
            this.lblSubText2.Text = ConstStrings.TXT_SELECT_FILES;
            if (this.lblSubText2.Text.Contains("<br>"))
            {
                this.lblSubText2.Text = this.lblSubText2.Text.Replace("<br>", Environment.NewLine);
            }
            this.lblAttachments.Text = ConstStrings.TXT_ATTACHMENT;
            this.rbEmailAndAttachment.Text = ConstStrings.TXT_EMAILANDATTACHMENT;
            this.rbEmail.Text = ConstStrings.TXT_ONLYEMAIL;
            this.rbAttachments.Text = ConstStrings.TXT_ONLYATTACHMENT;
            this.lwAttachments.Columns[0].Text = ConstStrings.TXT_COLUMNHEADER_FILENAME;
            this.lwAttachments.Columns[1].Text = ConstStrings.TXT_COLUMNHEADER_SIZE;
            this.lblQuestion.Text = ConstStrings.TXT_SENDITEMSQUESTION;
            this.lwAttachments.ItemCheck += this.lwAttachments_ItemCheck;
        }

        /// <summary>
        /// ItemCheck is raised before the row's Checked value changes, so the loop below sees the
        /// old states and e.NewValue carries the coming one.
        /// </summary>
        private void lwAttachments_ItemCheck(
          object sender,
          ItemCheckEventArgs e)
        {
            bool otherChecked = false;
            // Looks for any checked row other than the one being changed, to tell whether this
            // change empties the selection.
            foreach (ListViewItem checkedItem in
              this.lwAttachments.Items)
            {
                if (checkedItem.Checked && this.lwAttachments.Items[e.Index] != checkedItem)
                {
                    otherChecked = true;
                    break;
                }
            }
            // The index being unchecked is dropped from the saved set, after "email only" has
            // saved it, so it is not checked again when the list is restored.
            if (!otherChecked && !this.rbEmail.Checked && e.NewValue == CheckState.Unchecked)
            {
                this.rbEmail.Checked = true;

                if (this._previouslyCheckedIndices.Contains(e.Index))
                {
                    this._previouslyCheckedIndices.Remove(e.Index);
                }
            }
            else
            {
                // Returns unless a row is being checked while neither attachment option is
                // selected. In that case attachments only is selected.
                if (this.rbAttachments.Checked || e.NewValue != CheckState.Checked || this.rbEmailAndAttachment.Checked)
                {
                    return;
                }

                this.rbAttachments.Checked = true;
            }
        }

        public void AddAttachments(List<Attachment> attachments)
        {
            if (attachments != null && attachments.Count != 0)
            {
                foreach (Attachment attachment in attachments)
                {
                    int size = 0;
                    // The size is read by late-bound property access only on these Outlook
                    // versions. On others it stays 0 and the list shows 0.
                    if (AddinOutlook.IsOutlook2007 || AddinOutlook.IsOutlook2010)
                    {

                        size = (int)attachment.GetType().InvokeMember("Size", BindingFlags.GetProperty, null, attachment, null);
                    }
                    // Rows are appended to any already present. Tag keeps the Attachment so
                    // GetAttachments can return it.
                    ListViewItem listViewItem = this.lwAttachments.Items.Add(new ListViewItem(new string[2]
                    {
            attachment.DisplayName,
            SelectFilesControl.FormatSize(size).ToString()
                    }));
                    listViewItem.Tag = attachment;
                }
            }
            if (this.lwAttachments.Items.Count <= 0)
            {
                return;
            }


            // The first row is checked by default. While attachments only is still selected, as
            // the constructor leaves it, ItemCheck leaves the options alone.
            this.lwAttachments.Items[0].Checked = true;


        }

        /// <summary>
        /// Turns bytes into decimal megabytes rounded to three places, so 1234567 becomes 1.235 and
        /// 2500000 becomes 2.5.
        /// </summary>
        private static double FormatSize(double size)
        {
            return Math.Round(size / 1000000.0, 3);
        }

        public void DisableAttachmentBox()
        {
            this.lwAttachments.Enabled = false;
        }

        public void GetAttachments(out Attachment[] attachments)
        {
            // The array is sized from CheckedItems, so each slot is filled in list order. A row
            // whose Tag is not an Attachment leaves a null slot.
            attachments = new Attachment[this.lwAttachments.CheckedItems.Count];
            int index = 0;
            foreach (
              ListViewItem checkedItem in
              this.lwAttachments.CheckedItems)
            {
                attachments[index] = checkedItem.Tag as Attachment;
                ++index;
            }
        }

        public void WriteLogInformation()
        {
            // Logs each checked row's name and its displayed size text, then the selected option.
            if (this.lwAttachments.CheckedItems.Count > 0)
            {
                OfficeIntegrations.LogFile.Log("The following attchments have been selected:", true);
                foreach (ListViewItem checkedItem in
                  this.lwAttachments.CheckedItems)
                {
                    if (checkedItem.Checked)
                    {

                        OfficeIntegrations.LogFile.Log("Attachment: " + checkedItem.SubItems[0].Text + " selected. Size: " + checkedItem.SubItems[1].Text, true);
                    }
                }
            }
            OfficeIntegrations.LogFile.Log("The Following option has been selected", true);

            OfficeIntegrations.LogFile.Log((this.Option == 1 ? "Email and Attachment" : (this.Option == 2 ? "Only Email" : "Only Attachment")), true);


        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            this.onNext.Invoke();
        }

        /// <summary>
        /// Wired to all three radio buttons, so it runs both for the button losing its check and
        /// for the one gaining it. On a second pass in the e-mail branch no rows are still checked,
        /// so no index is saved twice.
        /// </summary>
        private void RadioButtonCheckedChange(object sender, EventArgs e)
        {
            if (this.rbEmail.Checked && !this.rbAttachments.Checked)
            {
                for (int index = 0; index < this.lwAttachments.Items.Count; ++index)
                {
                    if (this.lwAttachments.Items[index].Checked)
                    {
                        this._previouslyCheckedIndices.Add(index);
                    }

                    // Unchecking raises ItemCheck. Because rbEmail is already checked, that
                    // handler returns without changing the options.
                    this.lwAttachments.Items[index].Checked = false;
                }
                this.lwAttachments.Enabled = false;
            }
            else
            {
                // Restoring by position assumes the rows have not changed since they were saved.
                // Clearing afterwards makes the restore happen only once.
                this._previouslyCheckedIndices.ForEach(i => this.lwAttachments.Items[i].Checked = true);
                this._previouslyCheckedIndices.Clear();
                this.lwAttachments.Enabled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places the child controls and wires the radio and button events. The
        /// constructor then replaces each Text set here with a ConstStrings value.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnNext = new System.Windows.Forms.Button();
            this.lblSubText2 = new System.Windows.Forms.Label();
            this.rbAttachments = new System.Windows.Forms.RadioButton();
            this.rbEmail = new System.Windows.Forms.RadioButton();
            this.rbEmailAndAttachment = new System.Windows.Forms.RadioButton();
            this.lblAttachments = new System.Windows.Forms.Label();
            this.lwAttachments = new System.Windows.Forms.ListView();
            this.Filename = new System.Windows.Forms.ColumnHeader();
            this.columnSize = new System.Windows.Forms.ColumnHeader();
            this.lblQuestion = new System.Windows.Forms.Label();
            this.labelHeader = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnNext
            // 
            this.btnNext.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnNext.Location = new System.Drawing.Point(479, 272);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(75, 23);
            this.btnNext.TabIndex = 35;
            this.btnNext.Text = "Weiter";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // lblSubText2
            // 
            this.lblSubText2.AutoEllipsis = true;
            this.lblSubText2.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSubText2.Location = new System.Drawing.Point(13, 36);
            this.lblSubText2.Name = "lblSubText2";
            this.lblSubText2.Size = new System.Drawing.Size(535, 50);
            this.lblSubText2.TabIndex = 34;
            this.lblSubText2.Text = "DummyText";
            // 
            // rbAttachments
            // 
            this.rbAttachments.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbAttachments.Location = new System.Drawing.Point(16, 253);
            this.rbAttachments.Name = "rbAttachments";
            this.rbAttachments.Size = new System.Drawing.Size(170, 18);
            this.rbAttachments.TabIndex = 33;
            this.rbAttachments.TabStop = true;
            this.rbAttachments.UseVisualStyleBackColor = true;
            this.rbAttachments.CheckedChanged += new System.EventHandler(this.RadioButtonCheckedChange);
            // 
            // rbEmail
            // 
            this.rbEmail.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbEmail.Location = new System.Drawing.Point(192, 253);
            this.rbEmail.Name = "rbEmail";
            this.rbEmail.Size = new System.Drawing.Size(170, 18);
            this.rbEmail.TabIndex = 32;
            this.rbEmail.TabStop = true;
            this.rbEmail.UseVisualStyleBackColor = true;
            this.rbEmail.CheckedChanged += new System.EventHandler(this.RadioButtonCheckedChange);
            // 
            // rbEmailAndAttachment
            // 
            this.rbEmailAndAttachment.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbEmailAndAttachment.Location = new System.Drawing.Point(368, 253);
            this.rbEmailAndAttachment.Name = "rbEmailAndAttachment";
            this.rbEmailAndAttachment.Size = new System.Drawing.Size(170, 18);
            this.rbEmailAndAttachment.TabIndex = 31;
            this.rbEmailAndAttachment.TabStop = true;
            this.rbEmailAndAttachment.UseVisualStyleBackColor = true;
            this.rbEmailAndAttachment.CheckedChanged += new System.EventHandler(this.RadioButtonCheckedChange);
            // 
            // lblAttachments
            // 
            this.lblAttachments.AutoEllipsis = true;
            this.lblAttachments.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAttachments.Location = new System.Drawing.Point(12, 86);
            this.lblAttachments.Name = "lblAttachments";
            this.lblAttachments.Size = new System.Drawing.Size(535, 13);
            this.lblAttachments.TabIndex = 30;
            this.lblAttachments.Text = "Attachments:";
            // 
            // lwAttachments
            // 
            this.lwAttachments.CheckBoxes = true;
            this.lwAttachments.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Filename,
            this.columnSize});
            this.lwAttachments.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lwAttachments.GridLines = true;
            this.lwAttachments.Location = new System.Drawing.Point(15, 106);
            this.lwAttachments.Name = "lwAttachments";
            this.lwAttachments.Size = new System.Drawing.Size(539, 115);
            this.lwAttachments.TabIndex = 29;
            this.lwAttachments.UseCompatibleStateImageBehavior = false;
            this.lwAttachments.View = System.Windows.Forms.View.Details;
            // 
            // Filename
            // 
            this.Filename.Text = "Filename";
            this.Filename.Width = 446;
            // 
            // columnSize
            // 
            this.columnSize.Text = "Size";
            this.columnSize.Width = 85;
            // 
            // lblQuestion
            // 
            this.lblQuestion.AutoEllipsis = true;
            this.lblQuestion.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblQuestion.Location = new System.Drawing.Point(13, 237);
            this.lblQuestion.Name = "lblQuestion";
            this.lblQuestion.Size = new System.Drawing.Size(535, 13);
            this.lblQuestion.TabIndex = 37;
            this.lblQuestion.Text = "label";
            // 
            // labelHeader
            // 
            this.labelHeader.AutoEllipsis = true;
            this.labelHeader.BackColor = System.Drawing.Color.White;
            this.labelHeader.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelHeader.Location = new System.Drawing.Point(11, 11);
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.Size = new System.Drawing.Size(535, 21);
            this.labelHeader.TabIndex = 38;
            this.labelHeader.Text = "Sende ein fax mit DorroLor";
            // 
            // SelectFilesControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelHeader);
            this.Controls.Add(this.lblQuestion);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.lblSubText2);
            this.Controls.Add(this.rbAttachments);
            this.Controls.Add(this.rbEmail);
            this.Controls.Add(this.rbEmailAndAttachment);
            this.Controls.Add(this.lblAttachments);
            this.Controls.Add(this.lwAttachments);
            this.Name = "SelectFilesControl";
            this.Size = new System.Drawing.Size(557, 298);
            this.ResumeLayout(false);

        }
    }
}
