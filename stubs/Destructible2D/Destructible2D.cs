// Stand-in for Destructible2D (namespace Destructible2D), the game's modified version: the destructible terrain component with its
// alpha data (a grid of cells over the box collider beside it at its scale on its first frame, in place of the sprite's pixels, solid at first), stamped through
// with a circle by StampAll, which raises OnAlphaDataModifiedWorld; and the collider's threading switch. Nothing is drawn; the collider
// is rebuilt from the solid cells (as D2D's generated colliders follow the alpha data) before the change is raised.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Destructible2D
{
	public class D2dDestructible : MonoBehaviour
	{
		/// <summary>The cells per world unit of the alpha data.</summary>
		public const int CellsPerUnit = 4;

		static readonly List<D2dDestructible> all = new List<D2dDestructible>();

		public event Action<Vector2, Vector2> OnAlphaDataModifiedWorld;

		public byte[] AlphaData;
		public int AlphaWidth;
		public int AlphaHeight;

		/// <summary>The world position of the alpha data's first cell's corner.</summary>
		Vector2 Origin
		{
			get
			{
				BoxCollider2D box = GetComponent<BoxCollider2D>();
				return (Vector2)transform.TransformPoint(box.offset) - new Vector2(AlphaWidth, AlphaHeight) * 0.5f / CellsPerUnit;
			}
		}

		void Start()
		{
			BoxCollider2D box = GetComponent<BoxCollider2D>();
			Vector2 size = Vector2.Scale(box.size, transform.lossyScale);
			AlphaWidth = Mathf.RoundToInt(size.x * CellsPerUnit);
			AlphaHeight = Mathf.RoundToInt(size.y * CellsPerUnit);
			AlphaData = new byte[AlphaWidth * AlphaHeight];
			for (int i = 0; i < AlphaData.Length; i++) { AlphaData[i] = 255; }
			RebuildCollider();
		}

		readonly List<BoxCollider2D> cellColliders = new List<BoxCollider2D>();

		/// <summary>One box per run of solid cells in a row, joined with the same run in the rows above; the box that sizes the grid stands down.</summary>
		void RebuildCollider()
		{
			GetComponent<BoxCollider2D>().enabled = false;
			var boxes = new List<(int x0, int x1, int y0, int y1)>();
			var open = new Dictionary<(int, int), int>();
			for (int y = 0; y <= AlphaHeight; y++)
			{
				var runs = new Dictionary<(int, int), int>();
				for (int x = 0; y < AlphaHeight && x < AlphaWidth; x++)
				{
					if (AlphaData[y * AlphaWidth + x] == 0) { continue; }
					int start = x;
					while (x < AlphaWidth && AlphaData[y * AlphaWidth + x] != 0) { x++; }
					runs[(start, x)] = open.TryGetValue((start, x), out int from) ? from : y;
				}
				foreach (var run in open) { if (!runs.ContainsKey(run.Key)) { boxes.Add((run.Key.Item1, run.Key.Item2, run.Value, y)); } }
				open = runs;
			}
			Vector2 origin = Origin, scale = transform.lossyScale;
			for (int i = 0; i < Math.Max(boxes.Count, cellColliders.Count); i++)
			{
				if (i == cellColliders.Count) { cellColliders.Add(gameObject.AddComponent<BoxCollider2D>()); }
				cellColliders[i].enabled = i < boxes.Count;
				if (i >= boxes.Count) { continue; }
				Vector2 min = origin + new Vector2(boxes[i].x0, boxes[i].y0) / CellsPerUnit, max = origin + new Vector2(boxes[i].x1, boxes[i].y1) / CellsPerUnit;
				cellColliders[i].offset = transform.InverseTransformPoint((min + max) / 2);
				cellColliders[i].size = new Vector2((max.x - min.x) / scale.x, (max.y - min.y) / scale.y);
			}
		}

		void OnEnable() { all.Add(this); }

		void OnDisable() { all.Remove(this); }

		public static Matrix4x4 CalculateStampMatrix(Vector2 position, Vector2 size, float angle) { return Matrix4x4.TRS(position, Quaternion.Euler(0, 0, angle), size); }

		/// <summary>Each destructible of the layers clears its cells within the stamp (an ellipse of this size about the position).</summary>
		public static IEnumerator StampAll(Matrix4x4 matrix, Texture2D stampTex, float hardness, Vector2 position, Vector2 size, LayerMask layerMask)
		{
			foreach (D2dDestructible destructible in all.ToArray())
			{
				if (destructible.AlphaData != null && (layerMask.value & (1 << destructible.gameObject.layer)) != 0)
				{
					destructible.Stamp(position, size * 0.5f);
				}
			}
			yield break;
		}

		void Stamp(Vector2 position, Vector2 radius)
		{
			Vector2 origin = Origin;
			bool modified = false;
			for (int y = 0; y < AlphaHeight; y++)
			{
				for (int x = 0; x < AlphaWidth; x++)
				{
					Vector2 offset = origin + new Vector2(x + 0.5f, y + 0.5f) / CellsPerUnit - position;
					float distance = (offset.x * offset.x) / (radius.x * radius.x) + (offset.y * offset.y) / (radius.y * radius.y);
					if (distance <= 1 && AlphaData[y * AlphaWidth + x] != 0)
					{
						AlphaData[y * AlphaWidth + x] = 0;
						modified = true;
					}
				}
			}
			if (modified)
			{
				RebuildCollider();
			}
			if (modified && OnAlphaDataModifiedWorld != null)
			{
				OnAlphaDataModifiedWorld(position, radius * 2);
			}
		}
	}

	public class D2dPolygonCollider : MonoBehaviour
	{
		public static bool DoThreadedD2d = true;
	}
}
