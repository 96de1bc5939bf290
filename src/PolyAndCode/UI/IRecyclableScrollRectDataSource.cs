using UnityEngine;

namespace PolyAndCode.UI
{
    /// <summary>
    /// Datasource that the Scroller will query to show the data.
    /// </summary>
    public interface IRecyclableScrollRectDataSource
    {
        /// <summary>
        /// Get total number of items to show in the scroller.
        /// </summary>
        int GetItemCount();

        /// <summary>
        /// For a given cell index, set the cell UI based on the data
        /// </summary>
        void SetCell(ICell cell, int index);
    }
}
