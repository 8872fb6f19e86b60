/*
 * Wraps an existing Windows Forms data object and overlays a dictionary of extra named formats on
 * it, so the clipboard can carry add-in data next to what the inner object already holds. Lookups
 * by format name check the dictionary first and fall back to the inner object. Lookups and writes
 * by Type, and the other SetData overloads, go straight to the inner object. Format lists join the
 * inner formats with the dictionary keys.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace LanveTec.EvneRex.ChemDrawExcelAddIn.ClipboardHelper
{
    //The IDATAOBJECT extension to support our own formats in addition to Windows standard.
    //See notes in ClipboardManager.CopyToClipboard() too
    internal class CDXLDataObject : IDataObject
    {
        #region Constructor
        /// <summary>
        /// The constructor always seeds the dictionary with one format, so the dictionary is never
        /// empty after construction.
        /// </summary>
        public CDXLDataObject(IDataObject innerDataObject, string format, object data)
        {
            _inner = innerDataObject;
            _dataMap = new Dictionary<string, object>();
            _dataMap[format] = data;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Adding a format name that is already present replaces its data rather than adding a
        /// second entry.
        /// </summary>
        public void AddFormat(string format, object data)
        {
            _dataMap[format] = data;
        }

        /// <summary>
        /// Builds an array sized for both sources, copies the inner formats first and then appends
        /// each dictionary key. For example, three inner formats and five added ones give an
        /// eight-element array with the added names at indexes 3 to 7.
        /// </summary>
        string[] GetAllFormats()
        {
            int iInnerFormatSize = _inner.GetFormats().Length;
            
            string[] ret = new string[iInnerFormatSize + _dataMap.Count];
            Array.Copy(_inner.GetFormats(), ret, iInnerFormatSize);
            
            int iIndex = iInnerFormatSize;
            foreach (var pair in _dataMap)
            {
                ret[iIndex++] = pair.Key;
            }

            return ret;
        }
        #endregion

        #region IDataObject
        object IDataObject.GetData(Type format)
        {
            return _inner.GetData(format);
        }

        object IDataObject.GetData(string format)
        {
            // A format added with null data still matches here, so the caller gets null rather
            // than the inner object's data for that name.
            if (_dataMap.ContainsKey(format))
            {
                return _dataMap[format];
            }

            return _inner.GetData(format);
        }

        object IDataObject.GetData(string format, bool autoConvert)
        {
            if (_dataMap.ContainsKey(format))
            {
                return _dataMap[format];
            }

            return _inner.GetData(format, autoConvert);
        }

        bool IDataObject.GetDataPresent(Type format)
        {
            return _inner.GetDataPresent(format);
        }

        bool IDataObject.GetDataPresent(string format)
        {
            if (_dataMap.ContainsKey(format))
            {
                return true;
            }
            return _inner.GetDataPresent(format);
        }

        bool IDataObject.GetDataPresent(string format, bool autoConvert)
        {
            if (_dataMap.ContainsKey(format))
            {
                return true;
            }
            return _inner.GetDataPresent(format, autoConvert);
        }

        string[] IDataObject.GetFormats()
        {
            if (_dataMap.Count > 0)
            {
                return GetAllFormats();
            }

            return _inner.GetFormats();
        }

        string[] IDataObject.GetFormats(bool autoConvert)
        {
            if (_dataMap.Count > 0)
            {
                return GetAllFormats();
            }
            return _inner.GetFormats(autoConvert);
        }

        void IDataObject.SetData(object data)
        {
            _inner.SetData(data);
        }

        void IDataObject.SetData(Type format, object data)
        {
            _inner.SetData(format, data);
        }

        /// <summary>
        /// An existing dictionary entry is updated, but a new name is not added to the dictionary;
        /// in both cases the data is also written to the inner object.
        /// </summary>
        void IDataObject.SetData(string format, object data)
        {
            if (_dataMap.ContainsKey(format))
            {
                _dataMap[format] = data;
            }

            _inner.SetData(format, data);
        }

        void IDataObject.SetData(string format, bool autoConvert, object data)
        {
            _inner.SetData(format, autoConvert, data);
        }

        #endregion


        #region Member variables
        IDataObject _inner;
        Dictionary<string, object> _dataMap;
        #endregion
    }
}
