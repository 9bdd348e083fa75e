/*
 * Builds, once at startup, a flat ribbon mesh along a circular arc in the XZ plane, with width,
 * color and texture U blended from start to end values. Start sets the arc radius, widened by the
 * satellite's orbit target distance and offset when both exist, then SetupMesh submits one
 * triangle strip. LateUpdate turns the object about Y to follow the satellite.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class OrbitTrailSprite : MonoBehaviour
{
	public Satellite satellite;
	public float radius = 1f;
	public int segmentCount = 32;
	public float startAngle = 0f;
	public float endAngle = 270f;
	public Color startColor = Color.white;
	public Color endColor = new Color(0f, 0f, 0f, 0f);
	public float startWidth = 1f;
	public float endWidth = 0f;

	private float m_modifiedRadius = 1f;
	private MeshFilter m_meshFilter;
	private Mesh m_mesh;
	private Vector3[] m_vertices;
	private Color[] m_colors;
	private Vector2[] m_uvs;
	private int[] m_triangles;

	// Use this for initialization
	private void Start()
	{
		m_modifiedRadius = radius;
		if (satellite && satellite.orbitTarget)
		{
			m_modifiedRadius = satellite.orbitTarget.distance + satellite.offset + radius;
		}
		SetupMesh();
	}

	// Update is called once per frame
	private void Update()
	{
	}

	private void SetupMesh()
	{
		m_meshFilter = GetComponent<MeshFilter>();
		m_mesh = new Mesh();
		m_meshFilter.mesh = m_mesh;

		int vertexCount = segmentCount * 2 + 2;

		m_vertices = new Vector3[vertexCount];
		m_colors = new Color[vertexCount];
		m_uvs = new Vector2[vertexCount];

		float fStartAngle = startAngle;
		float fEndAngle = endAngle;
		if (satellite)
		{
			// Mathf.Sign returns 1 for zero, so a stopped or forward-moving satellite mirrors the
			// arc; only negative speed keeps the configured angles.
			fStartAngle *= -Mathf.Sign(satellite.speed);
			fEndAngle *= -Mathf.Sign(satellite.speed);
		}
		float angleIncrement = (fEndAngle - fStartAngle) / segmentCount * Mathf.Deg2Rad;
		float angle = fStartAngle * Mathf.Deg2Rad;
		Vector3 basePosition = new Vector3(Mathf.Sin(angle), 0f, Mathf.Cos(angle)) * m_modifiedRadius;
		// Widths are half-widths on each side of the arc: with startWidth 1, endWidth 0 and 32
		// segments, this starts at 0.5 and drops by 1/64 per step to 0.
		float widthIncrement = (endWidth - startWidth) / segmentCount / 2f;
		float width = startWidth / 2f;
		Color colorIncrement = (endColor - startColor) / (float)segmentCount;
		Color color = startColor;
		Vector2 uvIncrement = new Vector2(1f / (float)segmentCount, 0f);
		Vector2 uvBase = new Vector2(0f, 0f);
		Vector2 uvEnd = new Vector2(0f, 1f);
		// Runs segmentCount + 1 times, writing an outer then an inner vertex each step, so 32
		// segments fill all 66 slots.
		for (int index = 0, vertexIndex = 0; index <= segmentCount; ++index)
		{
			Vector3 direction = new Vector3(Mathf.Sin(angle), 0f, Mathf.Cos(angle));
			// Subtracting basePosition, the arc point at the start angle, puts the trail's start
			// at the local origin.
			Vector3 vertexPosition = direction * (m_modifiedRadius + width) - basePosition;
			Vector3 vertexEnd = direction * (m_modifiedRadius - width) - basePosition;
			m_vertices[vertexIndex] = vertexPosition;
			m_colors[vertexIndex] = color;
			m_uvs[vertexIndex] = uvBase;
			++vertexIndex;
			m_vertices[vertexIndex] = vertexEnd;
			m_colors[vertexIndex] = color;
			m_uvs[vertexIndex] = uvEnd;
			++vertexIndex;
			angle += angleIncrement;
			width += widthIncrement;
			color += colorIncrement;
			uvBase += uvIncrement;
			uvEnd += uvIncrement;
		}

		int triangleVertexCount = (segmentCount + 1) * 2;
		m_triangles = new int[triangleVertexCount];
		for (int index = 0; index < triangleVertexCount; ++index)
		{
			m_triangles[index] = index;
		}

		m_mesh.vertices = m_vertices;
		m_mesh.colors = m_colors;
		m_mesh.uv = m_uvs;
		// Indices are just 0 to n-1 because the vertices were written in strip order, alternating
		// outer and inner edges.
		m_mesh.SetTriangleStrip(m_triangles, 0);
		m_mesh.RecalculateBounds();
	}
	private void LateUpdate()
	{
		if (satellite && !satellite.alignDirection)
		{
			// currentAngle is in radians, so it is converted to degrees for the Y rotation.
			transform.rotation = Quaternion.Euler(0f, satellite.currentAngle * Mathf.Rad2Deg, 0f);
		}
	}
}
