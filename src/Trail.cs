using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A ribbon behind a moving object, built as a mesh from the positions it has passed through.
/// A position is recorded each time the object has moved minVertexDistance, and is dropped once
/// it is older than lifetime. Width and colour run from the start values at the newest point to
/// the end values at lifetime. The ribbon lies flat in the XZ plane.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class Trail : MonoBehaviour
{
	public float lifetime = 0.5f;
	public float minVertexDistance = 0.25f;
	public float startWidth = 1f;
	public float endWidth = 0f;
	public Color startColor = Color.white;
	public Color endColor = new Color(1f, 1f, 1f, 0f);

	private List<Vector3> m_positions = new List<Vector3>();
	private List<float> m_ages = new List<float>();
	private Mesh m_mesh;

	/// <summary>
	/// Forgets every recorded position, so the ribbon starts again from where the object is now,
	/// as after a teleport.
	/// </summary>
	public void Clear()
	{
		m_positions.Clear();
		m_ages.Clear();
		m_mesh.Clear();
	}

	private void BuildMesh()
	{
		m_mesh.Clear();
		int count = m_positions.Count;
		if (count < 2)
		{
			return;
		}

		Vector3[] vertices = new Vector3[count * 2];
		Color[] colors = new Color[count * 2];
		Vector2[] uvs = new Vector2[count * 2];
		int[] triangles = new int[count * 2];
		for (int index = 0; index < count; ++index)
		{
			Vector3 position = m_positions[index];
			Vector3 direction = (index < count - 1) ? m_positions[index + 1] - position : position - m_positions[index - 1];
			Vector3 side = Vector3.Cross(Vector3.up, direction).normalized;
			float ratio = Mathf.Min(1f, m_ages[index] / lifetime);
			float halfWidth = Mathf.Lerp(startWidth, endWidth, ratio) * 0.5f;
			Color color = Color.Lerp(startColor, endColor, ratio);
			int vertexIndex = index * 2;
			// Positions are kept in world space; the mesh is drawn in this object's space.
			vertices[vertexIndex] = transform.InverseTransformPoint(position + side * halfWidth);
			vertices[vertexIndex + 1] = transform.InverseTransformPoint(position - side * halfWidth);
			colors[vertexIndex] = color;
			colors[vertexIndex + 1] = color;
			uvs[vertexIndex] = new Vector2(ratio, 0f);
			uvs[vertexIndex + 1] = new Vector2(ratio, 1f);
			triangles[vertexIndex] = vertexIndex;
			triangles[vertexIndex + 1] = vertexIndex + 1;
		}

		m_mesh.vertices = vertices;
		m_mesh.colors = colors;
		m_mesh.uv = uvs;
		m_mesh.SetTriangleStrip(triangles, 0);
		m_mesh.RecalculateBounds();
	}

	private void Awake()
	{
		m_mesh = new Mesh();
		GetComponent<MeshFilter>().mesh = m_mesh;
	}

	/// <summary>
	/// Positions kept while inactive are stale, so re-enabling starts a fresh ribbon.
	/// </summary>
	private void OnEnable()
	{
		Clear();
	}

	private void LateUpdate()
	{
		for (int index = 0; index < m_ages.Count; ++index)
		{
			m_ages[index] += Time.deltaTime;
		}
		while (m_ages.Count > 0 && m_ages[0] > lifetime)
		{
			m_ages.RemoveAt(0);
			m_positions.RemoveAt(0);
		}

		int last = m_positions.Count - 1;
		if (last < 0 || (transform.position - m_positions[last]).magnitude >= minVertexDistance)
		{
			m_positions.Add(transform.position);
			m_ages.Add(0f);
		}

		BuildMesh();
	}
}
