// Replacement for the Energy Bar Toolkit package: EnergyBar keeps its current value within its
// minimum and maximum, and EnergyBarSpawnerUGUI makes its bar (an EnergyBar with an Image child
// whose fill follows the value) when it wakes. Own code, written from the calls in src/.
using UnityEngine;
using UnityEngine.UI;

namespace EnergyBarToolkit
{
    public class EnergyBar : MonoBehaviour
    {
        public int valueMin = 0, valueMax = 100;
        int current;

        public int valueCurrent
        {
            get { return current; }
            set
            {
                current = Mathf.Clamp(value, valueMin, valueMax);
                Image fill = GetComponentInChildren<Image>();
                if (fill != null)
                    fill.fillAmount = valueMax == valueMin ? 0f : (current - valueMin) / (float)(valueMax - valueMin);
            }
        }
    }

    public class EnergyBarSpawnerUGUI : MonoBehaviour
    {
        /// <summary>The bar that this spawner made.</summary>
        public EnergyBar instance;

        void Awake()
        {
            var bar = new GameObject(name + " BAR", typeof(RectTransform));
            var fill = new GameObject("Fill", typeof(RectTransform));
            fill.AddComponent<Image>();
            fill.transform.SetParent(bar.transform, false);
            instance = bar.AddComponent<EnergyBar>();
        }
    }
}
