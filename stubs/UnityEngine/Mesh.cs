// A plain stand-in for the Unity engine: only what the project's code calls.
namespace UnityEngine {

public class Mesh : Object {

    public Vector3[] vertices = new Vector3[0];
    public Vector2[] uv = new Vector2[0];
    public int[] triangles = new int[0];

    /// <summary>
    /// Normals serve lighting, which nothing draws here.
    /// </summary>
    public void RecalculateNormals() { }
}

public class MeshFilter : Component {
    public Mesh mesh = new Mesh();
}

public class Material : Object {
    public Color color = Color.white;
}

public class Renderer : Component {
    public bool enabled = true;
    public Material material = new Material();
}

public class MeshRenderer : Renderer { }
}
