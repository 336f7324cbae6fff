/*
 * Draws a bar whose foreground x scale slides toward a fraction of the background's width;
 * setCurrentValue sets that fraction and reset clears it.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour {

	public GameObject background_ = null;
	public GameObject foreground_ = null;

	public int steps_ = 10;
	[SerializeField] int current_value_ = 0;

	Color color_;
	Color faded_color_;

	public float speed = 2.0f;

	SpriteRenderer sprite_f;
	SpriteRenderer sprite_b;

	// Use this for initialization
	void Start () {
		// Collapses the foreground to zero width so the bar starts empty.
		foreground_.transform.localScale -= Vector3.right * foreground_.transform.localScale.x;

		sprite_f = foreground_.GetComponent<SpriteRenderer>();
		sprite_b = background_.GetComponent<SpriteRenderer>();
	}
	
	// Update is called once per frame
	void Update () {

		current_value_ = Mathf.Clamp(current_value_, 0, steps_);

		float max_width = background_.transform.localScale.x;
		// For example, background width 2, steps 10 and value 5 give a desired width of 1.
		float desired_width = max_width * ((float)current_value_ / (float)steps_);
		float d = desired_width - foreground_.transform.localScale.x;

		float s = Mathf.Sign(d) * Time.deltaTime * speed;
		// Moves at most speed times deltaTime per frame and snaps when the gap is smaller, so the
		// bar never overshoots.
		s = Mathf.Abs(s) <= Mathf.Abs(d) ? s : d ;

		foreground_.transform.localScale += Vector3.right * s;

		sprite_f.color = color_;
		sprite_b.color = faded_color_;

	}

	public void setCurrentValue(int new_value, Color color){
		current_value_ = new_value;

		color_ = color;
		// The background uses the same color at half alpha.
		faded_color_ = new Color(color_.r, color_.g, color_.b, 0.5f);
	}


	public void reset(){
		current_value_ = 0;
		foreground_.transform.localScale -= Vector3.right * foreground_.transform.localScale.x;
	}


}
