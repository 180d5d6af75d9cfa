/*
 * Bundles the WPF bindings that configure a live preview: a target and a value binding always
 * passed in, plus rule and delay bindings that stay null unless the longer constructors receive
 * them.
 */
using System.Windows.Data;

namespace Autodesk.AutoCAD.LivePreview
{
	class LivePreviewBindingSet : ILivePreviewBindings
	{
		public LivePreviewBindingSet(BindingBase targetBinding, BindingBase valueBinding)
		{
			PreviewTargetBinding = targetBinding;
			PreviewValueBinding = valueBinding;
			PreviewRuleBinding = null;
			PreviewDelayBinding = null;
		}

		/// <summary>
		/// Leaves the delay binding null; only the four-argument overload sets it.
		/// </summary>
		public LivePreviewBindingSet(BindingBase targetBinding, BindingBase valueBinding, BindingBase ruleBinding)
		{
			PreviewTargetBinding = targetBinding;
			PreviewValueBinding = valueBinding;
			PreviewRuleBinding = ruleBinding;
			PreviewDelayBinding = null;
		}

		public LivePreviewBindingSet(BindingBase targetBinding, BindingBase valueBinding, BindingBase ruleBinding, BindingBase delayBinding)
		{
			PreviewTargetBinding = targetBinding;
			PreviewValueBinding = valueBinding;
			PreviewRuleBinding = ruleBinding;
			PreviewDelayBinding = delayBinding;
		}

		/// <summary>
		/// Setters are private, so the set is fixed once constructed.
		/// </summary>
		public BindingBase PreviewTargetBinding { get; private set; }

		public BindingBase PreviewValueBinding { get; private set; }

		public BindingBase PreviewRuleBinding { get; private set; }

		public BindingBase PreviewDelayBinding { get; private set; }
	}
}
