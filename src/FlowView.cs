using UnityEngine;

namespace ca.HenrySoftware.CoverFlow {
    /// <summary>
    /// The hangar's ship carousel: one item and one padlock per ship, the current ship in the
    /// middle and the others spacing apart on either side.
    /// </summary>
    public class FlowView : Singleton<FlowView> {
        public GameObject[] items;
        public GameObject[] padlocks;
        public float spacing = 3.0f;

        private int current;
        private bool panEnabled = true;

        void Start() {
            // The tutorial (no "Nora" key, not from the menu) stays on the first locked ship until its
            // free unlock enables panning.
            if (!PlayerPrefs.HasKey("Nora") && !TSCommons.hangarFromMenu) {
                panEnabled = false;
                while (current < items.Length - 1 && TSCommons.instance.IsShipUnlocked(current)) {
                    current++;
                }
            }
            else {
                current = TSCommons.instance.GetSelectedAircraft();
            }
            Layout();
            TSHangar.s_Instance.RefreshShipInfo(current);
            CheckIfWeMustShowPadLock();
        }

        public int GetCurrentShip() {
            return current;
        }

        /// <summary>
        /// The swipe: 1 moves to the next ship, -1 to the previous one, within the fleet.
        /// </summary>
        public void Pan(int direction) {
            int next = current + direction;
            if (!panEnabled || next < 0 || next >= items.Length) {
                return;
            }
            current = next;
            Layout();
            TSHangar.s_Instance.RefreshShipInfo(current);
        }

        public void EnablePan() {
            panEnabled = true;
        }

        /// <summary>
        /// A padlock shows only while its ship is locked.
        /// </summary>
        public void CheckIfWeMustShowPadLock() {
            for (int i = 0; i < padlocks.Length; i++) {
                padlocks[i].SetActive(!TSCommons.instance.IsShipUnlocked(i));
            }
        }

        void Layout() {
            for (int i = 0; i < items.Length; i++) {
                items[i].transform.localPosition = new Vector3((i - current) * spacing, 0, 0);
            }
        }
    }
}
