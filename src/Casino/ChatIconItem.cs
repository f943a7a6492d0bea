using UnityEngine.UI;

namespace Casino
{
    // Nút biểu tượng cảm xúc: mã biểu tượng (Emo_01..) và việc khi bấm
    public class ChatIconItem
    {
        public string iconCode;
        public Button.ButtonClickedEvent IconButtonClick;
    }
}
