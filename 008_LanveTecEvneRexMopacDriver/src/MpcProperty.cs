/*
 * Base for every property in this driver: it registers the Method (default PM7) and UHF (default
 * off) parameters and turns their current values into [method] and [uhf] keywords.
 */
using System;

namespace LanveTec.EvneRex.MopacDriver
{
	internal abstract class MpcProperty : DriverShared.TProperty
	{
		public MpcProperty(Driver driver) : base(driver)
		{
			this.parameters.Add(new DriverShared.Parameter("Method", "PM7", "Calculating method.").SetChoices(Driver.GetMethods()));
			this.parameters.Add(new DriverShared.Parameter("UHF", false, COEA.ParameterType.Bool, "Calculating with open shell?"));
		}

		public virtual void AddKeywords(DriverShared.KeywordGroup kg)
		{
			COEA.IParameter op = parameters.Which("Method");
			COEA.IParameter up = parameters.Which("UHF");
			if (op != null)
				kg.Create("[method]", op.Value.ToString());
			if (up != null && Convert.ToBoolean(up.Value))
				kg.Create("[uhf]", "UHF");
		}
		#region TProperty Members

		public override bool AddPropKeywords(DriverShared.KeywordGroups kgs)
		{
			// Each property fills one new keyword group and always reports success.
			AddKeywords(kgs.Create("", "\n"," "));
			return true;
		}

		#endregion

	}
}
