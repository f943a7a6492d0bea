using UnityEngine;

namespace Casino.VongQuayMM
{
    // Kim vòng quay: bị chốt ô đẩy lệch khi qua ranh giới, kêu "tích" mỗi lần sang ô mới
    public class FortuneWheelPointerManager : MonoBehaviour
    {
        public AudioSource audioSource;
        public float maxAngle = 30f;
        private float lastMultiplier;

        // multiplier: vị trí trong ô hiện tại (0..36 độ)
        public void UpdateRotation(float multiplier, bool isActive)
        {
            float angle = multiplier < 6 ? (6 - multiplier) * maxAngle / 6 : 0;
            transform.localRotation = Quaternion.Euler(0, 0, angle);
            if (isActive && multiplier > lastMultiplier + 18)
            {
                Commons.SoundPlay("vqmm_tick", audioSource);
            }
            lastMultiplier = multiplier;
        }

        public void AudioStop()
        {
            Commons.SoundStop(audioSource);
        }
    }
}
