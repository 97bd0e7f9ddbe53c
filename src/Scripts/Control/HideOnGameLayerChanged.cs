/*
 * Shows the object only while the current game layer equals showInLayer, checking at both the
 * start and the end of each layer change. Start subscribes to the manager's two events and
 * OnDestroy unsubscribes. Both are skipped when the manager is null.
 */
using UnityEngine;

public class HideOnGameLayerChanged : MonoBehaviour {

    public GameLayerType showInLayer = GameLayerType.world;

	// Use this for initialization
	void Start () {
        if (AMCore.Instance.gameLayerManager != null) {
            AMCore.Instance.gameLayerManager.OnChangeLayerStart += OnChangeLayerStart;
            AMCore.Instance.gameLayerManager.OnChangeLayerComplete += OnChangeLayerComplete;
        }
	}
    void OnDestroy() {
        if (AMCore.Instance.gameLayerManager != null) {
            AMCore.Instance.gameLayerManager.OnChangeLayerStart -= OnChangeLayerStart;
            AMCore.Instance.gameLayerManager.OnChangeLayerComplete -= OnChangeLayerComplete;
        }
    }

    void OnChangeLayerStart(GameLayerType gameLayer) {
        // The object stays subscribed while inactive, so a later matching change turns it back on.
        gameObject.SetActive(gameLayer == showInLayer);
    }

    void OnChangeLayerComplete(GameLayerType gameLayer) {
        gameObject.SetActive(gameLayer == showInLayer);
    }


}
