/*
 * Every frame, shows each tab object exactly while its paired toggle is on, so the toggles decide
 * which tab panels are visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class GenericTabManager : MonoBehaviour {
    public TabButtonConnection[] connections;
    
    private void Update()
    {
        foreach(TabButtonConnection tabConnection in connections)
        {
            // Polling also catches toggles changed from code.
            tabConnection.tab.SetActive(tabConnection.toggle.isOn);
        }
    }

    [System.Serializable]
    public class TabButtonConnection
    {
        public Toggle toggle;
        public GameObject tab;
    }

}
