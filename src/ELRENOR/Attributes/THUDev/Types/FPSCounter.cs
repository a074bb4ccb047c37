// Frame rate meter (toggled by the ToggleFPSCounter cheat): while enabled it counts frames over each
// real-time second and keeps the result in fps.
using UnityEngine;

namespace ELRENOR.Attributes.THUDev.Types
{
    public class FPSCounter : Singleton<FPSCounter>
    {
        public float fps;
        private int frames;
        private float periodStart = -1f;

        private void Update()
        {
            float now = Time.realtimeSinceStartup;
            if (periodStart < 0f)
            {
                periodStart = now;
            }
            frames++;
            if (now - periodStart >= 1f)
            {
                fps = frames / (now - periodStart);
                frames = 0;
                periodStart = now;
            }
        }
    }
}
