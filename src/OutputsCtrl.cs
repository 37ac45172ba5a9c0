/*
 * A settings page that lets the user choose the function of each of two outputs and writes each
 * choice straight into the shared logger's Properties as Output1 or Output2. The logger object is
 * read when the page is built and again in Update, which a readback thread may call; both combos
 * select their item by its Funct value. Program results arrive through ShowInfo, which marks a
 * combo with the message of any change reported for its output, and ClearInfo removes those marks.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms;
using Valmebex.Utilities;

namespace Valmebex.Logger.PrimeProbe2.UI
{
	public class OutputsCtrl : UserControl, AdvInterface
	{
		private Label label2;
		private Label label1;
		private ComboBox cmbOutput1;
		private ComboBox cmbOutput2;
		
		/// <summary>
		/// Shared with the parent form and the other pages; Update replaces it with the object it
		/// receives.
		/// </summary>
		PrimeProbe2Logger m_PP2Logger;

		/// <summary>
		/// Shows program result messages next to the combos; an empty message hides the icon again.
		/// </summary>
		ErrorProvider infoProvider;
		System.ComponentModel.IContainer components;
		
		public OutputsCtrl(PrimeProbe2Logger a_PP2Logger)
		{			
			m_PP2Logger = a_PP2Logger;
			
			InitializeComponent();

			Text = resourceManager.GetString("srOutputs");

			// Each combo is bound to the result of its own GetOutputs call. Two combos bound to
			// one list object would share a binding position and move together. The handlers are
			// off while binding, so it does not write the first item over the stored outputs.
			cmbOutput1.SelectedIndexChanged -= new EventHandler(cmbOutput1_SelectedIndexChanged);
			cmbOutput2.SelectedIndexChanged -= new EventHandler(cmbOutput2_SelectedIndexChanged);
			cmbOutput1.DataSource = Outputs.GetOutputs();
			cmbOutput1.DisplayMember = "Description";
			cmbOutput1.ValueMember = "Funct";
			cmbOutput1.SelectedValue = m_PP2Logger.Properties.Output1.Funct;
			
			cmbOutput2.DataSource = Outputs.GetOutputs();
			cmbOutput2.DisplayMember = "Description";
			cmbOutput2.ValueMember = "Funct";

			cmbOutput2.SelectedValue = m_PP2Logger.Properties.Output2.Funct;
			cmbOutput1.SelectedIndexChanged += new EventHandler(cmbOutput1_SelectedIndexChanged);
			cmbOutput2.SelectedIndexChanged += new EventHandler(cmbOutput2_SelectedIndexChanged);
		}
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OutputsCtrl));
			this.cmbOutput1 = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.cmbOutput2 = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.infoProvider = new System.Windows.Forms.ErrorProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.infoProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// cmbOutput1
			// 
			this.cmbOutput1.AccessibleDescription = null;
			this.cmbOutput1.AccessibleName = null;
			resources.ApplyResources(this.cmbOutput1, "cmbOutput1");
			this.cmbOutput1.BackgroundImage = null;
			this.cmbOutput1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.infoProvider.SetError(this.cmbOutput1, resources.GetString("cmbOutput1.Error"));
			this.cmbOutput1.Font = null;
			this.infoProvider.SetIconAlignment(this.cmbOutput1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("cmbOutput1.IconAlignment"))));
			this.infoProvider.SetIconPadding(this.cmbOutput1, ((int)(resources.GetObject("cmbOutput1.IconPadding"))));
			this.cmbOutput1.Name = "cmbOutput1";
			this.cmbOutput1.SelectedIndexChanged += new System.EventHandler(this.cmbOutput1_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.AccessibleDescription = null;
			this.label2.AccessibleName = null;
			resources.ApplyResources(this.label2, "label2");
			this.infoProvider.SetError(this.label2, resources.GetString("label2.Error"));
			this.label2.Font = null;
			this.infoProvider.SetIconAlignment(this.label2, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label2.IconAlignment"))));
			this.infoProvider.SetIconPadding(this.label2, ((int)(resources.GetObject("label2.IconPadding"))));
			this.label2.Name = "label2";
			// 
			// cmbOutput2
			// 
			this.cmbOutput2.AccessibleDescription = null;
			this.cmbOutput2.AccessibleName = null;
			resources.ApplyResources(this.cmbOutput2, "cmbOutput2");
			this.cmbOutput2.BackgroundImage = null;
			this.cmbOutput2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.infoProvider.SetError(this.cmbOutput2, resources.GetString("cmbOutput2.Error"));
			this.cmbOutput2.Font = null;
			this.infoProvider.SetIconAlignment(this.cmbOutput2, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("cmbOutput2.IconAlignment"))));
			this.infoProvider.SetIconPadding(this.cmbOutput2, ((int)(resources.GetObject("cmbOutput2.IconPadding"))));
			this.cmbOutput2.Name = "cmbOutput2";
			this.cmbOutput2.SelectedIndexChanged += new System.EventHandler(this.cmbOutput2_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.AccessibleDescription = null;
			this.label1.AccessibleName = null;
			resources.ApplyResources(this.label1, "label1");
			this.infoProvider.SetError(this.label1, resources.GetString("label1.Error"));
			this.label1.Font = null;
			this.infoProvider.SetIconAlignment(this.label1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label1.IconAlignment"))));
			this.infoProvider.SetIconPadding(this.label1, ((int)(resources.GetObject("label1.IconPadding"))));
			this.label1.Name = "label1";
			// 
			// infoProvider
			// 
			this.infoProvider.ContainerControl = this;
			resources.ApplyResources(this.infoProvider, "infoProvider");
			// 
			// OutputsCtrl
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cmbOutput2);
			this.Controls.Add(this.cmbOutput1);
			this.Controls.Add(this.label2);
			this.infoProvider.SetError(this, resources.GetString("$this.Error"));
			this.Font = null;
			this.infoProvider.SetIconAlignment(this, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("$this.IconAlignment"))));
			this.infoProvider.SetIconPadding(this, ((int)(resources.GetObject("$this.IconPadding"))));
			this.Name = "OutputsCtrl";
			((System.ComponentModel.ISupportInitialize)(this.infoProvider)).EndInit();
			this.ResumeLayout(false);
		}
		
		private static ResourceManagerEx resourceManager = new ResourceManagerEx("Valmebex.Logger.PrimeProbe2.UI.Language", System.Reflection.Assembly.GetExecutingAssembly());
		
		delegate void SetUI(PrimeProbe2Logger a_PP2Logger);
		
		#region Event Handlers
		/// <summary>
		/// This also fires when the selection is set from code (not while the constructor binds),
		/// and each time it replaces Output1 with the selected item.
		/// </summary>
		void cmbOutput1_SelectedIndexChanged(object sender, EventArgs e)
		{
			m_PP2Logger.Properties.Output1 = (Outputs)cmbOutput1.SelectedItem;
		}
		
		void cmbOutput2_SelectedIndexChanged(object sender, EventArgs e)
		{
			m_PP2Logger.Properties.Output2 = (Outputs)cmbOutput2.SelectedItem;
		}
		#endregion
		
		#region AdvInterface Members
		
		/// <summary>
		/// This page keeps nothing to reset.
		/// </summary>
		public void ClearResets()
		{
			
		}
		
		/// <summary>
		/// Returns false when at least one change concerns an output, and true otherwise, including
		/// for an empty list; changes for other commands are passed over.
		/// </summary>
		public bool ShowInfo(List<ChangeInfo> changeList)
		{
			bool showUI = true;
			foreach(ChangeInfo info in changeList )
			{
				switch(info.Command)
				{
						case PrimeProbe2Commands.Commands.ProgramOutput1:
						infoProvider.SetError(cmbOutput1, info.Message);
						showUI = false;
						break;
						case PrimeProbe2Commands.Commands.ProgramOutput2:
						infoProvider.SetError(cmbOutput2, info.Message);
						showUI = false;
						break;
				}
			}
			return showUI;
		}
		
		public void ClearInfo()
		{
			// An empty string removes the error icon from each combo.
			infoProvider.SetError(cmbOutput1,"");
			infoProvider.SetError(cmbOutput2,"");                  	
		}
		
		public void Update( PrimeProbe2Logger a_PP2Logger)
		{
			// Update may be called from a worker thread, so it posts itself to the UI thread with
			// BeginInvoke and returns before the combos change.
			if(InvokeRequired)
			{
				SetUI objDelegate = new SetUI(Update);
				BeginInvoke(objDelegate, a_PP2Logger);
			}
			else
			{
				m_PP2Logger = a_PP2Logger;
				// Setting SelectedValue raises SelectedIndexChanged when the index moves, so the
				// handler stores the chosen list item back into Properties.
				cmbOutput1.SelectedValue = m_PP2Logger.Properties.Output1.Funct;
				cmbOutput2.SelectedValue = m_PP2Logger.Properties.Output2.Funct;
			}
		}
		
		public bool CheckLimits()
		{
			// This page has nothing to check, so it never blocks programming.
			return true;
		}
		
		public void ClearLimits() { }
		#endregion AdvInterface Members
	}
}
