using System;
using LanveTec.EvneRex.COEA;


namespace LanveTec.EvneRex.DriverShared
{
	/// <summary>
	/// Represents a parameter. This is a basic implementation of the IParameter interface.
	/// It contains information about
	/// a parameter: its name, type (numeric, string, boolean, etc), range
	/// for numeric types, and possible legal choices for string parameters (for
	/// example, a list of acceptable basis sets).
	/// </summary>
	public class Parameter : IParameter
	{
		private object val;
		private string name;
		private object defaultValue;
		private int dec;
		private ParameterType type;
		private ParameterRange range;
		private string info;
        private string[] choices = null;

        /// <summary>
        /// Without a type argument, type keeps the default value of ParameterType.
        /// </summary>
        public Parameter(string _name, object _defaultValue, string _info)
        {
            name = _name;
            defaultValue = _defaultValue;
            info = _info;
        }

        public Parameter(string _name, object _defaultValue, ParameterType _type, string _info)
		{
			name = _name;
			defaultValue = _defaultValue;
			type = _type;
			info = _info;
		}

        /// <summary>
        /// Each call copies the array into one a slot longer. For example, ["a","b"] plus "c"
        /// becomes a new array of 3. Null is ignored. Returns this so calls can be chained.
        /// </summary>
        public Parameter AddChoice(string s)
        {
            if (s != null)
            {
                if (choices == null)
                {
                    choices = new string[1];
                    choices[0] = s;
                }
                else
                {
                    string[] tmp = new string[choices.Length + 1];
                    choices.CopyTo(tmp, 0);
                    choices = tmp;
                    choices[choices.Length - 1] = s;
                }
            }
            return this;
        }

		#region IParameter Members
		/// <summary>
		/// The name of the parameter.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
		}
		
		/// <summary>
		/// The default value of the parameter.
		/// </summary>
		public object DefaultValue
		{
			get
			{
				return defaultValue;
			}
		}
		
		/// <summary>
		/// For parameters of numeric types, the recommended number of decimal digits.
		/// </summary>
		public int Decimal
		{
			get
			{
				return dec;
			}
		}
		
		/// <summary>
		/// The help text describing the parameter.
		/// </summary>
		public string HelpString
		{
			get
			{
				return info;
			}
		}
		
		/// <summary>
		/// The type of the parameter.
		/// </summary>
		public ParameterType Type
		{
			get
			{
				return type;
			}
		}
		
		/// <summary>
		/// For parameters of numeric types, the range of acceptable values.
		/// </summary>
		public ParameterRange Range
		{
			get
			{
				return range;
			}
		}
		
		/// <summary>
		/// For string parameters, the legal choices. Can be null.
		/// </summary>
		public string[] Choices
		{
			get
			{
				return choices;
			}
		}
		
		/// <summary>
		/// The value of the parameter. This can be the default value from DefaultValue if the value
		/// has not been set by the user.
		/// </summary>
		public object Value
		{
			get
			{
				// The setter never stores null, so once a value has been accepted the default is
				// never returned again.
				if (val != null)
				{
					return val;
				}
				else
				{
					return DefaultValue;
				}
			}
			set
			{
				// A value that fails conversion or the range check is dropped silently, and the
				// previous value stays.
				object cval = VerifyValue(value);
				if (cval != null)
				{
					val = cval;
				}
			}
		}
		#endregion

		public Parameter SetDecimal(int _dec)
		{
			// Negative counts are clamped, so -2 becomes 0.
			dec = (_dec < 0) ? 0 : _dec;
			return this;
		}

        public Parameter SetChoices(string[] ss)
        {
            // Stores the caller's array itself, so later edits to it show through here. Null
            // clears the choices.
            choices = ss;
            return this;
        }

        public Parameter SetRange(double _min, double _max)
        {
            range = new ParameterRange(_min, _max);
            return this;
        }

		//Verify whether the value is legal for this parameter.
		protected object VerifyValue(object _value)
		{
			object rval = null;
			
			try
			{
				switch (Type)
				{
					case ParameterType.kNumber:
						// Convert maps null to 0 and null to false, so assigning null stores 0 or
						// false rather than reverting to the default. The value is stored as a
						// double, so 5 becomes 5.0.
						double d = Convert.ToDouble(_value);
						if(VerifyRange(d) == true)
						{
							rval = d;
						}
						break;
					case ParameterType.kBoolean:
						rval = Convert.ToBoolean(_value);
						break;
					default:
						// A null value throws here, which the catch turns into a rejection.
						rval = _value.ToString();
						break;
				}
			}
			catch
			{
				rval = null;
			}
			
			return rval;
		}

		protected bool VerifyRange(double v)
		{
			ParameterRange range = Range;
			if (range == null)
			{
                return true;
			}
			else
			{
				// Both ends are inclusive, so a range of 1..10 accepts 1 and 10. NaN fails both
				// comparisons and is rejected.
				return (v >= range.Min && v <= range.Max);
			}
		}
	}
}
