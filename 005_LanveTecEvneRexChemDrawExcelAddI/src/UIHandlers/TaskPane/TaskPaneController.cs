/*
 * Defines the base for task pane controllers. Derived classes create and show panes and report
 * availability, while this class holds the three hosted controls and disposes whichever of them
 * have been set.
 */
using System;
using LanveTec.EvneRex.ChemDrawExcelAddIn.Controls;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.UIHandlers.TaskPane
{
	#region TaskPaneController
	internal abstract class TaskPaneController: IDisposable
	{
		#region Constructors
		protected TaskPaneController()
		{
		}
		#endregion

		#region Abstract Interfaces
		public abstract bool Available(Panes pane);
		#endregion

		#region Public Interfaces
		public FunctionControl Function
		{
			get; protected set;
		}

		public SearchControl Search
		{
			get; protected set;
		}

		public CombiChemControl CombiChem
		{
			get; protected set;
		}
		#endregion

		#region Instance Methods
		#region Public methods
		/// <summary>
		/// Derived classes that override this should call it so the hosted controls are disposed.
		/// </summary>
		public virtual void Dispose()
		{
			if (Function != null)
			{
				Function.Dispose();
			}

			if (Search != null)
			{
				Search.Dispose();
			}

			if (CombiChem != null)
			{
				CombiChem.Dispose();
			}
		}
		#endregion
		#region Protected methods
		protected abstract void CreatePane(Panes pane);
		#endregion
		
		public abstract void ShowPane(Panes pane);

		#endregion
	}
	#endregion
}
