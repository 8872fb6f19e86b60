/*
 * Copies the file behind the FChkStream to a new temporary file and records the copy's path in a
 * results node. The node has no text, only the kind and filename attributes. Reader returns true
 * whether or not a copy was made.
 */
using System.Collections.Generic;
using System.IO;
using LanveTec.EvneRex.COEA;
using LanveTec.EvneRex.GaussianDriver;
using FileStream = System.IO.FileStream;

namespace LanveTec.EvneRex.GaussianDriver
{
	/// <summary>
	/// Summary description for MolecularSurfaces.
	/// </summary>
	internal class MolecularSurfaces : GaussianProperty, IProperty
	{
		public MolecularSurfaces(Driver driver) : base(driver)
		{}

		#region IProperty Members

		public override string Name { get { return "Molecular Surfaces"; } }

		public override PropertyClass Class { get { return PropertyClass.wavefunction; } }

		public string HelpString { get { return "Return molecular surfaces."; } }
		
		IParameters IProperty.Parameters { get { return base.Parameters; } }

		#endregion

		#region Properties Members
		protected override string TagName { get { return "gaussian_fchk"; } }

		public override bool Reader(ReaderArgs args, CEXML results)
		{
			// There is nothing to copy unless the FChkStream exists, sits on a FileStream, and
			// that file is still on disk.
			FileStream filestream = args.FChkStream != null ? args.FChkStream.BaseStream as FileStream : null;
			if( filestream != null && File.Exists( filestream.Name ) )
			{
				string tempFilePath = Path.GetTempFileName();
				// GetTempFileName has already created an empty file at this path, so the copy must
				// be allowed to overwrite it.
				File.Copy( filestream.Name, tempFilePath, true );
				if( File.Exists( tempFilePath ) )
				{
					Dictionary<string, string> attributes = new Dictionary<string, string>();
					attributes.Add("kind", "orbitalsuface");
					attributes.Add("filename", tempFilePath );
					results.AddNode( TagName, null, attributes );
				}
			}
			return true;
		}
		
		#endregion

	}
}
