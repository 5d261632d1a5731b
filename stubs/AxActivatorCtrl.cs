// Stand-in for the SDK's ActiveX activator (AxAXACTIVATORLib.AxAxActivatorCtrl). Mono has no COM or
// ActiveX hosting, so this plain UserControl hosts, docked, a WinForms control of the loaded
// assemblies whose [ProgId] or full type name is the given id.
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AxAXACTIVATORLib
{
	public class AxAxActivatorCtrl : UserControl, ISupportInitialize
	{
		private Control m_Hosted = null;

		public Control ContainingControl { get; set; }

		public AxHost.State OcxState { get; set; }

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		/// <summary>
		/// Replaces the hosted control with a new one of the type that progId names; hosts nothing
		/// when no loaded type fits.
		/// </summary>
		public void ActivateControl(string progId)
		{
			CloseControl();
			Type type = FindControlType(progId);
			if (type != null)
			{
				m_Hosted = (Control)Activator.CreateInstance(type);
				m_Hosted.Dock = DockStyle.Fill;
				this.Controls.Add(m_Hosted);
			}
		}

		public void CloseControl()
		{
			if (m_Hosted != null)
			{
				this.Controls.Remove(m_Hosted);
				m_Hosted.Dispose();
				m_Hosted = null;
			}
		}

		public object GetControlInterfaces()
		{
			return m_Hosted;
		}

		private static Type FindControlType(string progId)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type type in types)
				{
					if (type == null || type.IsAbstract || !typeof(Control).IsAssignableFrom(type))
					{
						continue;
					}
					ProgIdAttribute progIdAttribute = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
					if (type.FullName == progId || (progIdAttribute != null && progIdAttribute.Value == progId))
					{
						return type;
					}
				}
			}
			return null;
		}
	}
}
