/*
 * Sets up a window with a report viewer that loads an RDL source file and resizes with the window,
 * and a button labelled for printing. The constructor builds every control through
 * InitializeComponent, and Dispose releases the designer's component container.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SimpleDB
{
   public partial class Form4 : Form
   {
     
      public Form4()
      {
         InitializeComponent();
      }

      protected override void Dispose(bool disposing)
      {
         // The designer's container is released only on an explicit dispose, and only if it was
         // ever created.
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
          this.rdlViewer1 = new fyiReporting.RdlViewer.RdlViewer();
          this.printDialog1 = new System.Windows.Forms.PrintDialog();
          this.printDocument1 = new System.Drawing.Printing.PrintDocument();
          this.button1 = new System.Windows.Forms.Button();
          this.SuspendLayout();
          // 
          // rdlViewer1
          // 
          this.rdlViewer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                      | System.Windows.Forms.AnchorStyles.Left)
                      | System.Windows.Forms.AnchorStyles.Right)));
          this.rdlViewer1.Cursor = System.Windows.Forms.Cursors.Default;
          this.rdlViewer1.Folder = null;
          this.rdlViewer1.HighlightAll = false;
          this.rdlViewer1.HighlightAllColor = System.Drawing.Color.Fuchsia;
          this.rdlViewer1.HighlightCaseSensitive = false;
          this.rdlViewer1.HighlightItemColor = System.Drawing.Color.Aqua;
          this.rdlViewer1.HighlightPageItem = null;
          this.rdlViewer1.HighlightText = "";
          this.rdlViewer1.Location = new System.Drawing.Point(12, 24);
          this.rdlViewer1.Name = "rdlViewer1";
          this.rdlViewer1.PageCurrent = 1;
          this.rdlViewer1.Parameters = null;
          this.rdlViewer1.ReportName = null;
          this.rdlViewer1.ScrollMode = fyiReporting.RdlViewer.ScrollModeEnum.Continuous;
          this.rdlViewer1.ShowFindPanel = true;
          this.rdlViewer1.ShowParameterPanel = true;
          this.rdlViewer1.Size = new System.Drawing.Size(542, 539);
          this.rdlViewer1.SourceFile = "c:\\TextProviderTest.rdl";
          this.rdlViewer1.SourceRdl = null;
          this.rdlViewer1.TabIndex = 0;
          this.rdlViewer1.Text = "rdlViewer1";
          this.rdlViewer1.UseTrueMargins = true;
          this.rdlViewer1.Zoom = 0.6219091F;
          this.rdlViewer1.ZoomMode = fyiReporting.RdlViewer.ZoomEnum.FitWidth;
          // 
          // printDialog1
          // 
          this.printDialog1.UseEXDialog = true;
          // 
          // button1
          // 
          this.button1.Location = new System.Drawing.Point(25, 36);
          this.button1.Name = "button1";
          this.button1.Size = new System.Drawing.Size(93, 23);
          this.button1.TabIndex = 1;
          this.button1.Text = "Send to Printer";
          this.button1.UseVisualStyleBackColor = true;
          // 
          // Form4
          // 
          this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.ClientSize = new System.Drawing.Size(588, 638);
          this.Controls.Add(this.button1);
          this.Controls.Add(this.rdlViewer1);
          this.Name = "Form4";
          this.Text = "Form4";
          this.ResumeLayout(false);

      }

      #endregion

       private System.ComponentModel.IContainer components = null;
       private fyiReporting.RdlViewer.RdlViewer rdlViewer1;
       private PrintDialog printDialog1;
       private System.Drawing.Printing.PrintDocument printDocument1;
       private Button button1;

      
   }
}
