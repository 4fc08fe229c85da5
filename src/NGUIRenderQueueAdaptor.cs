/*
 * Keeps a non-NGUI renderer drawn relative to an NGUI widget by copying the render queue of the
 * widget's draw call, plus an offset, onto its material every LateUpdate.
 */
using UnityEngine;

public class NGUIRenderQueueAdaptor : MonoBehaviour {

    public UIWidget base_texture;
    public int renderQueueOffset;
    private Material mat;
    private int last_render_queue;

    // Use this for initialization
    void Start()
    {
       
    }

    void LateUpdate()
    {
        UpdateGirlRenderQueue();
    }

    void UpdateGirlRenderQueue()
    {  
        if (base_texture == null)
            return;
        if (this.gameObject.renderer == null)
            return;
        // sharedMaterial is edited, so every renderer using this material gets the new queue.
        mat = this.gameObject.renderer.sharedMaterial;
        if (mat == null)
            return;

        if (base_texture == null || base_texture.panel == null)
            return;
        if (base_texture.panel.FindDrawCall(base_texture) != null)
        {
            // E.g. a draw call at queue 3000 with offset 2 sets 3002; the material is only written
            // when that number changes.
            int render_queue = base_texture.panel.FindDrawCall(base_texture).finalRenderQueue + renderQueueOffset;
            if (render_queue != last_render_queue)
            {
                last_render_queue = render_queue;
                mat.renderQueue = last_render_queue;
            }
        }
    }

}
