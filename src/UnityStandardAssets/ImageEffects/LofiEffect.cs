/*
 * An image effect that sends four palette colours to the effect's material and draws each rendered
 * frame through it. The colours come from a ColorProfile. Profile 3 is applied at start, number
 * keys 1 to 9 apply profiles 0 to 8 during play, and editorProfile is applied every frame outside
 * play.
 */
using System;
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	[ExecuteInEditMode]
	public class LofiEffect : ImageEffectBase
	{
		public Color c0;
		public Color c1;
		public Color c2;
		public Color c3;

		public ColorProfile[] profiles;
		public int editorProfile;

		void Start()
		{
			SetPalette(3);
		}

		void Update()
		{
			// Outside play mode this overwrites c0 to c3 every frame, so colours edited directly
			// in the inspector do not stay.
			if (!Application.isPlaying) SetPalette(editorProfile);
			if (Input.GetKeyDown(KeyCode.Alpha1)) SetPalette(0);
			if (Input.GetKeyDown(KeyCode.Alpha2)) SetPalette(1);
			if (Input.GetKeyDown(KeyCode.Alpha3)) SetPalette(2);
			if (Input.GetKeyDown(KeyCode.Alpha4)) SetPalette(3);
			if (Input.GetKeyDown(KeyCode.Alpha5)) SetPalette(4);

			if (Input.GetKeyDown(KeyCode.Alpha6)) SetPalette(5);
			if (Input.GetKeyDown(KeyCode.Alpha7)) SetPalette(6);
			if (Input.GetKeyDown(KeyCode.Alpha8)) SetPalette(7);
			if (Input.GetKeyDown(KeyCode.Alpha9)) SetPalette(8);
		}

		void SetPalette(int i)
		{
			// The index must be below profiles.Length, so key 9 needs at least nine profiles.
			ColorProfile profile = profiles[i];
			c0 = profile.c0;
			c1 = profile.c1;
			c2 = profile.c2;
			c3 = profile.c3;
		}

		void OnRenderImage(RenderTexture source, RenderTexture destination)
		{
			// Each row holds one colour's RGB with 1 in the fourth column, in the order c0 to c3.
			Matrix4x4 matrix = new Matrix4x4();
			matrix.SetRow(0, new Vector4(c0.r, c0.g, c0.b, 1));
			matrix.SetRow(1, new Vector4(c1.r, c1.g, c1.b, 1));
			matrix.SetRow(2, new Vector4(c2.r, c2.g, c2.b, 1));
			matrix.SetRow(3, new Vector4(c3.r, c3.g, c3.b, 1));

			material.SetMatrix("_ColorMatrix", matrix);
			Graphics.Blit(source, destination, material);
		}
	}

	[Serializable]
	public class ColorProfile
	{
		public Color c0;
		public Color c1;
		public Color c2;
		public Color c3;
	}
}
