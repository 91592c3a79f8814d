namespace RASP
{
    using Microsoft.VisualBasic.CompilerServices;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows.Forms;

    [DesignerGenerated]
    public partial class LagrangeToRASP : Form
    {
        private IContainer components;
        [AccessedThroughProperty("ProgressBar1")]
        private ProgressBar _ProgressBar1;
        [AccessedThroughProperty("MenuStrip1")]
        private MenuStrip _MenuStrip1;
        [AccessedThroughProperty("FileToolStripMenuItem")]
        private ToolStripMenuItem _FileToolStripMenuItem;
        [AccessedThroughProperty("OpenToolStripMenuItem")]
        private ToolStripMenuItem _OpenToolStripMenuItem;
        [AccessedThroughProperty("Timer1")]
        private System.Windows.Forms.Timer _Timer1;

        [DebuggerNonUserCode]
        public LagrangeToRASP()
        {
            this.Load += new EventHandler(this.LagrangeToRASP_Load);
            __ENCAddToList(this);
            this.InitializeComponent();
        }

        private static List<WeakReference> __ENCList = new List<WeakReference>();
        [DebuggerNonUserCode]
        private static void __ENCAddToList(object value)
        {
            checked
            {
                List<WeakReference> obj = __ENCList;
                lock (obj)
                {
                    if (__ENCList.Count == __ENCList.Capacity)
                    {
                        int index = 0;
                        int num = checked(checked(__ENCList.Count) - 1);
                        for (
                            int index2 = index;
                            (index2 <= num);
                            index2 = checked(index2 + 1)
                        )
                        {
                            WeakReference reference = __ENCList[index2];
                            if (reference.IsAlive)
                            {
                                if (index2 != index)
                                {
                                    __ENCList[index] = __ENCList[index2];
                                }

                                index = checked(index + 1);
                            }
                        }

                        __ENCList.RemoveRange(
                            index,
                            checked(checked(__ENCList.Count) - index)
                        );
                        __ENCList.Capacity = __ENCList.Count;
                    }

                    __ENCList.Add(new WeakReference(RuntimeHelpers.GetObjectValue(value)));
                }
            }
        }

        [DebuggerNonUserCode]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if ((disposing && (this.components != null)))
                {
                    this.components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        [DebuggerStepThrough]
        private void InitializeComponent()
        {
            this.components = new Container();
            this.ProgressBar1 = new ProgressBar();
            this.MenuStrip1 = new MenuStrip();
            this.FileToolStripMenuItem = new ToolStripMenuItem();
            this.OpenToolStripMenuItem = new ToolStripMenuItem();
            this.Timer1 = new System.Windows.Forms.Timer(this.components);
            this.MenuStrip1.SuspendLayout();
            this.SuspendLayout();
            checked
            {
                (ProgressBar1).Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                (ProgressBar1).Location = new System.Drawing.Point(0, 0x1b);
                (ProgressBar1).Name = "ProgressBar1";
                (ProgressBar1).Size = new System.Drawing.Size(0x25a, 0x21);
                (ProgressBar1).TabIndex = 0;
                MenuStrip1.Items.AddRange(
                    new ToolStripItem[] { (FileToolStripMenuItem) }
                );
                (MenuStrip1).Location = new System.Drawing.Point(0, 0);
                (MenuStrip1).Name = "MenuStrip1";
                (MenuStrip1).Size = new System.Drawing.Size(0x25a, 0x18);
                (MenuStrip1).TabIndex = 1;
                (MenuStrip1).Text = "MenuStrip1";
                FileToolStripMenuItem.DropDownItems.AddRange(
                    new ToolStripItem[] { (OpenToolStripMenuItem) }
                );
                (FileToolStripMenuItem).Name = "FileToolStripMenuItem";
                (FileToolStripMenuItem).Size = new System.Drawing.Size(0x26, 20);
                (FileToolStripMenuItem).Text = "File";
                (OpenToolStripMenuItem).Name = "OpenToolStripMenuItem";
                (OpenToolStripMenuItem).Size = new System.Drawing.Size(0x98, 0x16);
                (OpenToolStripMenuItem).Text = "Open";
                (Timer1).Interval = 0x3e8;
                this.AutoScaleDimensions = new SizeF(6f, 12f);
                this.AutoScaleMode = AutoScaleMode.Font;
                this.ClientSize = new System.Drawing.Size(0x25a, 0x3d);
                this.Controls.Add(this.ProgressBar1);
                this.Controls.Add(this.MenuStrip1);
                this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                this.MainMenuStrip = MenuStrip1;
                this.Name = "LagrangeToRASP";
                this.Text = "LagrangeToRASP";
                MenuStrip1.ResumeLayout(false);
                MenuStrip1.PerformLayout();
                ResumeLayout(false);
                PerformLayout();
            }
        }

        internal virtual ProgressBar ProgressBar1
        {
            [DebuggerNonUserCode]
            get
            {
                return this._ProgressBar1;
            }

            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode]
            set
            {
                this._ProgressBar1 = value;
            }
        }

        internal virtual MenuStrip MenuStrip1
        {
            [DebuggerNonUserCode]
            get
            {
                return this._MenuStrip1;
            }

            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode]
            set
            {
                this._MenuStrip1 = value;
            }
        }

        internal virtual ToolStripMenuItem FileToolStripMenuItem
        {
            [DebuggerNonUserCode]
            get
            {
                return this._FileToolStripMenuItem;
            }

            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode]
            set
            {
                this._FileToolStripMenuItem = value;
            }
        }

        internal virtual ToolStripMenuItem OpenToolStripMenuItem
        {
            [DebuggerNonUserCode]
            get
            {
                return this._OpenToolStripMenuItem;
            }

            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode]
            set
            {
                EventHandler handler = new EventHandler(
                    this.OpenToolStripMenuItem_Click
                );
                if ((this._OpenToolStripMenuItem != null))
                {
                    this._OpenToolStripMenuItem.Click -= handler;
                }

                this._OpenToolStripMenuItem = value;
                if ((this._OpenToolStripMenuItem != null))
                {
                    this._OpenToolStripMenuItem.Click += handler;
                }
            }
        }

        internal virtual System.Windows.Forms.Timer Timer1
        {
            [DebuggerNonUserCode]
            get
            {
                return this._Timer1;
            }

            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode]
            set
            {
                EventHandler handler = new EventHandler(this.Timer1_Tick);
                if ((this._Timer1 != null))
                {
                    this._Timer1.Tick -= handler;
                }

                this._Timer1 = value;
                if ((this._Timer1 != null))
                {
                    this._Timer1.Tick += handler;
                }
            }
        }
    }
}
