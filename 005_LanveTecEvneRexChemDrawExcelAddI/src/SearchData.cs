/*
 * Mutable holder that carries one structure search's options and query between callers. The
 * constructor creates a searchInfoClass COM instance, so searchInfo is ready to fill right after
 * construction.
 */
using System;
using LanveTec.EvneRex.Interop.CoreChemistry;
using LanveTec.EvneRex.Interop.MolServer;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn
{
    /// <summary>
    /// Supporting data for holding information used during a structure search.
    /// </summary>
    class SearchData
    {
        #region Properties

        public bool IncludeHits { get; set; }

        public SortType sortType { get; set; }

        public Object moleculeData { get; set; }

        public searchInfo searchInfo { get; set; }

        public bool RGroupAnalysis { get; set; }

        #endregion

        #region Constructor

        public SearchData()
        {
            this.searchInfo = new searchInfoClass();
        }

        #endregion
    }
}
