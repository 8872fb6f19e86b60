/*
 * Holds a minimum and maximum pair, exposed to COM through an auto-dual class interface with fixed
 * dispatch IDs; neither setter checks that min does not exceed max.
 */
namespace LanveTec.EvneRex.COEA
{
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	public class ParameterRange
	{
		double			min;
		double			max;

		public ParameterRange(double _min, double _max)
		{
			min = _min;
			max = _max;
		}

		[System.Runtime.InteropServices.DispId(1)]
		public double Min
		{
			get { return min; }
			set { min = value; }
		}
		[System.Runtime.InteropServices.DispId(2)]
		public double Max
		{
			get { return max; }
			set { max = value;}
		}
	}

}
