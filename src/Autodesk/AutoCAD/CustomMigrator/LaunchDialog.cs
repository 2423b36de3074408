/*
 * Small modal prompt with a message label and Launch and Cancel buttons. The buttons carry
 * DialogResult OK and Cancel and serve as the form's accept and cancel buttons, so ShowDialog
 * reports the choice, including Enter or Esc.
 */
#define TRACE
#define DEBUG

#region

using System.Xml.Serialization;
using System.Security.Principal;
using System.Windows;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;

#endregion

namespace Autodesk.AutoCAD.CustomMigrator
{
    public class LaunchDialog : System.Windows.Forms.Form
    {
        #region Dialog Resource Methods
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Releases designer components before the base Form disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnLaunch = new System.Windows.Forms.Button();
            this.MessageBody = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(205, 78);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnLaunch
            // 
            this.btnLaunch.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnLaunch.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnLaunch.Location = new System.Drawing.Point(124, 78);
            this.btnLaunch.Name = "btnLaunch";
            this.btnLaunch.Size = new System.Drawing.Size(75, 23);
            this.btnLaunch.TabIndex = 1;
            this.btnLaunch.Text = "Launch";
            this.btnLaunch.UseVisualStyleBackColor = true;
            // 
            // MessageBody
            // 
            this.MessageBody.Location = new System.Drawing.Point(11, 10);
            this.MessageBody.Name = "MessageBody";
            this.MessageBody.Size = new System.Drawing.Size(270, 45);
            this.MessageBody.TabIndex = 2;
            this.MessageBody.Text = "label1";
            // 
            // LaunchDialog
            // 
            this.AcceptButton = this.btnLaunch;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(292, 113);
            this.Controls.Add(this.MessageBody);
            this.Controls.Add(this.btnLaunch);
            this.Controls.Add(this.btnCancel);
            this.Name = "LaunchDialog";
            this.Text = "LaunchDialog";
            this.ResumeLayout(false);
        }
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnLaunch;
        private System.Windows.Forms.Label MessageBody;
        /// <summary>
        /// Gets or sets the form's Name, not its title text.
        /// </summary>
        public string dlgName
        {
            get
            {
                return Name;
            }
            set
            {
                Name = value;
            }
        }

        /// <summary>
        /// Reads and writes the label text, which stays "label1" until set.
        /// </summary>
        public string messageBody
        {
            get
            {
                return MessageBody.Text;
            }
            set
            {
                MessageBody.Text = value;
            }
        }

        public LaunchDialog()
        {
            InitializeComponent();
        }

        #endregion
    }
}
