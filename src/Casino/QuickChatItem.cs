using UnityEngine.UI;

namespace Casino
{
    // Nút chat nhanh: câu chat và việc khi bấm
    public class QuickChatItem
    {
        public string buttonName;
        public Button.ButtonClickedEvent quickChatClick;
    }
}
