// Stand-in for the Tacticsoft TableView library: a vertical list that asks its data source for
// rows, lays out the visible ones under a "Content" child and recycles the rest into a pool.
using System.Collections.Generic;
using UnityEngine;

namespace Tacticsoft
{
    public interface ITableViewDataSource
    {
        int GetNumberOfRowsForTableView(TableView tableView);
        float GetHeightForRowInTableView(TableView tableView, int row);
        TableViewCell GetCellForRowInTableView(TableView tableView, int row);
    }

    public class TableViewCell : MonoBehaviour
    {
        public virtual string reuseIdentifier { get { return GetType().Name; } }
    }

    public class TableView : MonoBehaviour
    {
        private ITableViewDataSource m_dataSource;
        private float[] m_heights = new float[0];
        private float m_scrollY;
        private Transform m_content;
        private readonly Dictionary<int, TableViewCell> m_visible = new Dictionary<int, TableViewCell>();
        private readonly List<TableViewCell> m_pool = new List<TableViewCell>();

        public ITableViewDataSource dataSource
        {
            get { return m_dataSource; }
            set { m_dataSource = value; }
        }

        public float scrollY
        {
            get { return m_scrollY; }
            set { m_scrollY = Mathf.Clamp(value, 0f, Mathf.Max(0f, Top(m_heights.Length) - ((RectTransform)transform).rect.height)); Layout(); }
        }

        public void ReloadData()
        {
            m_heights = new float[m_dataSource.GetNumberOfRowsForTableView(this)];
            for (int i = 0; i < m_heights.Length; i++) m_heights[i] = m_dataSource.GetHeightForRowInTableView(this, i);
            foreach (int row in new List<int>(m_visible.Keys)) Recycle(row);
            scrollY = m_scrollY;
        }

        public TableViewCell GetReusableCell(string reuseIdentifier)
        {
            TableViewCell cell = m_pool.Find(c => c != null && c.reuseIdentifier == reuseIdentifier);
            m_pool.Remove(cell);
            return cell;
        }

        public float GetScrollYForRow(int row, bool above)
        {
            return Top(above ? row : row + 1);
        }

        private float Top(int row)
        {
            float y = 0f;
            for (int i = 0; i < row && i < m_heights.Length; i++) y += m_heights[i];
            return y;
        }

        private void Layout()
        {
            if (m_content == null)
            {
                m_content = new GameObject("Content").transform;
                m_content.SetParent(transform, false);
            }
            m_content.localPosition = new Vector3(0f, m_scrollY, 0f);
            float bottom = m_scrollY + ((RectTransform)transform).rect.height, top = 0f;
            for (int row = 0; row < m_heights.Length; top += m_heights[row], row++)
            {
                if (top >= bottom || top + m_heights[row] <= m_scrollY) Recycle(row);
                else if (!m_visible.ContainsKey(row))
                {
                    TableViewCell cell = m_visible[row] = m_dataSource.GetCellForRowInTableView(this, row);
                    cell.transform.SetParent(m_content, false);
                    cell.transform.localPosition = new Vector3(0f, -top, 0f);
                    cell.gameObject.SetActive(true);
                }
            }
        }

        private void Recycle(int row)
        {
            TableViewCell cell;
            if (!m_visible.TryGetValue(row, out cell)) return;
            m_visible.Remove(row);
            cell.gameObject.SetActive(false);
            m_pool.Add(cell);
        }
    }
}
