/*
 * Moves the object within a box around its local origin to follow the device's accelerometer.
 * Start can enlarge the sprite and snaps the object to the tilt position. Update then eases toward
 * that position each frame, clamping x to ±Width and y to ±Up.
 */
using UnityEngine;

public class MoveWithGravity : MonoBehaviour {

    public bool bInvert = false;

    public float MoveSpeed = 100.0f;
    public float Width = 100.0f;
    public float Up = 100.0f;
    public float Down = 100.0f;

    public bool bScale = true;
	// Use this for initialization
	void Start () {
        if(bScale)
        {
            UISprite sprite = this.GetComponent<UISprite>();
            if(sprite != null)
            {
                // Grows the sprite by Width on each side and by Up + Down in height.
                sprite.width = sprite.width + (int)Width * 2;
                sprite.height = sprite.height + (int)(Up + Down);
            }
        }

        // The start position is Update's target, so the first frames do not slide across.
        float posx = Input.acceleration.x * Width;
        float posy = Input.acceleration.y * Up;
        // Start negates the reading when bInvert is false; Update negates it when bInvert is true
        // but then aims at -posx, so both reach the same target. For example, acceleration.x 0.5
        // with Width 100 gives -50 unless inverted.
        if (!bInvert)
        {
            posx = -posx;
            posy = -posy;
        }
        if (posx > Width)
            posx = Width;
        if (posx < -Width)
            posx = -Width;
        if (posy > Up)
            posy = Up;
        if (posy < -Up)
            posy = -Up;

        this.transform.localPosition = new Vector3(posx, posy, this.transform.localPosition.z);
    }
	
	// Update is called once per frame
	void Update () {
        float posx = Input.acceleration.x * Width;
        float posy = Input.acceleration.y * Up;

        if (bInvert)
        {
            posx = -posx;
            posy = -posy;
        }

        // Each frame covers a deltaTime * 10 fraction of the remaining distance, about one sixth
        // at 60 fps; a frame longer than 0.1 s snaps straight to the target.
        float tx = Mathf.Lerp(this.transform.localPosition.x, -posx, Time.deltaTime * 10.0f);
        float ty = Mathf.Lerp(this.transform.localPosition.y, -posy, Time.deltaTime * 10.0f);

        if (tx > Width)
            tx = Width;
        if (tx < -Width)
            tx = -Width;
        // Vertical travel is clamped by Up in both directions.
        if (ty > Up)
            ty = Up;
        if (ty < -Up)
            ty = -Up;


        this.transform.localPosition = new Vector3(tx, ty, this.transform.localPosition.z);
    }
}
