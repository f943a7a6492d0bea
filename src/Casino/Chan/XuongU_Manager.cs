using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Casino.Chan
{
    /// <summary>
    /// Bảng xướng cước ù (tag "XuongUManager"): các cước của bàn, người ù chọn cước mình có.
    /// </summary>
    public class XuongU_Manager : MonoBehaviour
    {
        public Transform ListItem;
        public GameObject ItemTemplate; // một cước: Toggle và tên cước
        private List<Toggle> items = new List<Toggle>();

        public void LoadListItems(List<int> ids, List<string> titles, List<int> maxCounts, List<int> orders)
        {
            foreach (Toggle item in items)
                Destroy(item.gameObject);
            items.Clear();
            foreach (int i in Enumerable.Range(0, ids.Count).OrderBy(i => orders[i]))
            {
                GameObject item = Instantiate(ItemTemplate, ListItem);
                item.name = ids[i].ToString();
                item.GetComponentInChildren<Text>().text = maxCounts[i] > 1 ? string.Format("{0} (tối đa {1})", titles[i], maxCounts[i]) : titles[i];
                item.SetActive(true);
                items.Add(item.GetComponent<Toggle>());
            }
        }

        // Mã các cước đang chọn
        public List<int> GetSelected()
        {
            return items.Where(item => item.isOn).Select(item => int.Parse(item.name)).ToList();
        }

        public void ClearSelected()
        {
            foreach (Toggle item in items)
                item.isOn = false;
        }
    }
}
