using System;
using System.Linq;
using UnityEngine;

namespace Foundation.Databinding
{
	/// <summary>
	///     Binder class which toggles a list of targets visibility relatively to the state validity.
	///     When the bound value equals the specified text <seealso cref="ValidState" /> the visual state gets validated.
	/// </summary>
	[AddComponentMenu("Foundation/Databinding/VisualStateBinder")]
	public class VisualStateBinder : BindingBase
	{
		protected bool IsInit;

		/// <summary>
		///     Targets which visibility will depend of the state's validity.
		/// </summary>
		public GameObject[] Targets;

		/// <summary>
		///     When the bound value equals this string the visual state gets validated.
		/// </summary>
		public string ValidState = "true";

		/// <summary>
		///     String value which will trigger the state's validation and targets visibility toggling. (default="State")
		/// </summary>
		[HideInInspector]
		public BindingInfo ValueBinding = new BindingInfo
		{
			BindingName = "State"
		};

		/// <summary>
		///     Awake
		/// </summary>
		private void Awake()
		{
			Init();
		}

		/// <param name="arg">Changed object.</param>
		private void UpdateState(object arg)
		{
			// The match ignores case, so "True" also validates the default state. A null value
			// always hides every target.
			var state = arg != null && ValidState.ToLower() == arg.ToString().ToLower();
			foreach (var target in Targets.ToArray()) target.SetActive(state);
		}

		/// <summary>
		///     Initialisation method triggered on <seealso cref="Awake" />.
		/// </summary>
		public override void Init()
		{
			// Awake calls Init, and other callers may call it too. This guard makes sure the
			// binding action and filters are set only once.
			if (IsInit) return;
			IsInit = true;

			ValueBinding.Action = UpdateState;
			ValueBinding.Filters = BindingFilter.Properties;
			ValueBinding.FilterTypes = new[] { typeof(bool), typeof(string), typeof(int), typeof(Enum) };
		}
	}
}
