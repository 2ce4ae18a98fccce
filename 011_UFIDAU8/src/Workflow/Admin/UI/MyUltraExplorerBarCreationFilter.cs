/*
 * Creation filter that changes nothing: it adds no elements after child creation and returns false
 * so default children are still built.
 */
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace UFIDA.U8.Workflow.Admin.UI
{
	public class MyUltraExplorerBarCreationFilter : Infragistics.Win.IUIElementCreationFilter
	{
		public void AfterCreateChildElements(Infragistics.Win.UIElement parent)
		{
		}

		public bool BeforeCreateChildElements(Infragistics.Win.UIElement parent)
		{
			return false;
		}
	}
}
