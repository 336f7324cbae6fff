/*
 * Saves a Sprite as its texture, rect, normalized pivot, pixels per unit and name, and rebuilds it
 * from those values in the same order.
 */
using System.ComponentModel;
using UnityEngine;

[EditorBrowsable(EditorBrowsableState.Never)]
public sealed class ES2_Sprite : ES2Type
{
	public ES2_Sprite () : base (typeof(Sprite))
	{
		key = 31; // The key is just a unique number that identifies your custom type
	}

	public override void Write (object data, ES2Writer writer)
	{
		Sprite sprite = (Sprite)data;

		writer.Write(sprite.texture);
		writer.Write(sprite.rect);

		// Pivot from bounds: a center of 0 gives 0.5, and a center at minus the extent gives 1.
		var x = -sprite.bounds.center.x / sprite.bounds.extents.x / 2 + 0.5f;
		var y = -sprite.bounds.center.y / sprite.bounds.extents.y / 2 + 0.5f;
		writer.Write(new Vector2(x, y));
			
		writer.Write(sprite.textureRect.width / sprite.bounds.size.x); // pixels per unit

		writer.Write(sprite.name);
	}

	public override object Read (ES2Reader reader)
	{
		// C# evaluates arguments left to right, so these reads match the write order.
		Sprite sprite = Sprite.Create(reader.Read<Texture2D>(), reader.Read<Rect>(), reader.Read<Vector2>(), reader.Read<float>());
		sprite.name = reader.Read<string>();
		return sprite;
	}
}
