/*
 * Builds a randomly roughened copy of a chosen base mesh and lets other code reshape its upper
 * surface point by point. CreateMetalMesh copies the mesh and gathers the vertices above y = 0. It
 * folds vertices that share a position into one editable entry, raises each entry to a random
 * height and spawns a rust collider per entry. Callers then change heights through SetVertex and
 * call DeformMesh to copy them onto duplicates and upload them. ResetMetalMesh clears this state
 * and rebuilds.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeshTest2 : MonoBehaviour
{
    [SerializeField] public Mesh[] baseMeshes;                             //標準メッシュ
    [SerializeField] public Material[] metalMaterials;                     //素材（金属/木）
    [SerializeField] public GameObject rustColliderObject;
    [SerializeField] public Transform basePlane;

    Mesh distMesh;              //変形後メッシュ
    List<Vector3> verticesList; //5円玉の頂点リスト
    /// <summary>
    /// Indices of upper vertices, one per distinct position after duplicates are folded; this same
    /// list object is returned to callers.
    /// </summary>
    List<int> topIndices;
    /// <summary>
    /// x holds a kept vertex index and y a duplicate whose position is overwritten from x each time
    /// the mesh is refreshed.
    /// </summary>
    List<Vector2Int> sameIndices;    //座標が同じ頂点リストの添字
    /// <summary>
    /// Parallel to topIndices: element k is the collider spawned for vertex topIndices[k].
    /// </summary>
    List<Transform> rustTransforms;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public List<int> CreateMetalMesh(float metalThickness, float metalRoughness,
                                     int meshIndex, int materialIndex)//削る高さ、削るオフセット
    {
        if (distMesh != null) Destroy(distMesh);     //前のコピーを破棄
        distMesh = MeshCopy(baseMeshes[meshIndex]);      //一回baseMeshをコピーしないと変形する
        topIndices = new List<int>();
        sameIndices = new List<Vector2Int>();
        verticesList = new List<Vector3>(distMesh.vertices);

        //y > 0 判定
        for (int i = 0; i < verticesList.Count; i++)
        {
            if (verticesList[i].y > 0)
            {
                topIndices.Add(i);
            }
        }

        // Pairs each kept vertex with later ones at the same position and drops those from
        // topIndices; Unity's Vector3 == allows a tiny tolerance. Example: topIndices [3, 7, 9]
        // with vertices 3 and 9 equal gives the pair (3, 9) and topIndices [3, 7].
        for (int i = 0; i < topIndices.Count; i++)
        {
            Vector3 verti1 = verticesList[topIndices[i]];

            for (int j = i + 1; j < topIndices.Count; j++)
            {
                if (verticesList[topIndices[j]] == verti1)
                {
                    sameIndices.Add(new Vector2Int(topIndices[i], topIndices[j]));
                    topIndices.RemoveAt(j);
                    // Step back so the element that shifted into slot j after RemoveAt is still
                    // compared.
                    j--;
                }
            }
        }

        //rustColliderを生成からの削る頂点の添字を取得
        rustTransforms = new List<Transform>();

        for (int i = 0; i < topIndices.Count; i++)      //topIndicesはreadonly
        {
            Vector3 v = verticesList[topIndices[i]];
            // Random.Range on floats includes both ends, so thickness 0.2 and roughness 0.05 give
            // a height from 0.2 to 0.25.
            v.y = Random.Range(metalThickness, metalThickness + metalRoughness); //頂点の高さ
            verticesList[topIndices[i]] = v;

            //削る箇所の添字の数だけ、削るあたり判定用オブジェクトを生成
            GameObject obj = Instantiate(rustColliderObject, v, Quaternion.identity);
            obj.name = "Rust" + topIndices[i].ToString();
            // rustId is the raw vertex index, while SetVertex expects the position i in
            // topIndices.
            obj.GetComponent<RustCubeScript>().rustId = topIndices[i];
            obj.transform.SetParent(basePlane.transform);
            rustTransforms.Add(obj.transform);
        }

        // Runs after the heights are set so each duplicate takes the new height of its kept
        // vertex.
        for (int i = 0; i < sameIndices.Count; i++)                             //座標が同じ頂点リストの添字分だけ回す
        {
            try
            {
                //歪んだ部分の座標（頂点リストの添え字は trinangles[] の参照である）
                //頂点の長さは trinangles[] の数  trinangles.Length % verteces.Length == 0; 
                Vector3 v = verticesList[sameIndices[i].x];                 //頂点バッファの整合性を待つ
                verticesList[sameIndices[i].y] = v;                     //添字が同じ座標のリストにコピー
            }
            catch (System.ArgumentOutOfRangeException e)
            {
                Debug.Log(e);
            }
        }

        distMesh.SetVertices(verticesList); //編集した頂点を設定
        distMesh.RecalculateNormals();      //ライティングを適用させる?

        GetComponent<MeshFilter>().mesh = distMesh;
        GetComponent<MeshRenderer>().material = metalMaterials[materialIndex];

        // Returns the field itself, so a later ResetMetalMesh empties the list a caller already
        // holds.
        return topIndices;
    }

    public Vector3 GetVertex(int index)
    {
        return verticesList[index];
    }

    public List<Vector3> GetTopVertices()
    {
        // Builds a fresh list on every call, in topIndices order, so element k matches SetVertex
        // index k.
        List<Vector3> list = new List<Vector3>();      //!!負荷の掛かる処理!!
        list.Clear();

        foreach (int i in topIndices)
        {
            list.Add(verticesList[i]);
        }

        return list;
    }

    public void SetVertex(int index, Vector3 v)     //変更したい頂点の添字と頂点の高さ?
    {
        // Only the kept vertex and the collider height change here; duplicates and the mesh stay
        // stale until DeformMesh runs.
        verticesList[topIndices[index]] = v;        //変更したい添え字に該当する変形リストの添字の中の頂点の添字に、反映させる

        try
        {
            Transform rustTransform = rustTransforms[index];
            Vector3 v2 = rustTransform.localPosition;
            v2.y = v.y;
            rustTransform.localPosition = v2;
        }
        catch (System.NullReferenceException e)
        {
            Debug.Log(e);
            Debug.Log("index : " + index.ToString());
        }
    } 

    public void DeformMesh()    //頂点を変形後の情報に更新
    {
        // Meant to follow a batch of SetVertex calls: copies kept positions onto duplicates, then
        // uploads the whole list.
        for (int i = 0; i < sameIndices.Count; i++)                             //座標が同じ頂点リストの添字分だけ回す
        {
            //歪んだ部分の座標（頂点リストの添え字は trinangles[] の参照である）
            //頂点の長さは trinangles[] の数  trinangles.Length % verteces.Length == 0; 
            Vector3 v = verticesList[sameIndices[i].x];                 //頂点バッファの整合性を待つ
            verticesList[sameIndices[i].y] = v;                     //添字が同じ座標のリストにコピー
        }

        distMesh.SetVertices(verticesList); //編集した頂点を設定
        distMesh.RecalculateNormals();      //ライティングを適用させる?

        GetComponent<MeshFilter>().mesh = distMesh;
    }

    public List<int> ResetMetalMesh(float metalThickness, float metalRoughness, int meshIndex, int materialIndex)
    {
        GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("RustFragment");

        foreach (GameObject go in gameObjects)
        {
            Destroy(go);
        }

        if (verticesList != null) verticesList.Clear();              //コード変更したい座標のリスト
        if (topIndices != null) topIndices.Clear();                  //頂点リストの一つ目の添字 *中に添字のリスト*
        if (sameIndices != null) sameIndices.Clear();                //頂点リストの二つ目の添字
        if (distMesh != null) distMesh.Clear();                      //点の座標をクリア

        return CreateMetalMesh(metalThickness, metalRoughness, meshIndex, materialIndex);
    }

    public static Mesh MeshCopy(Mesh mesh)
    {
        // An object initializer assigns in written order, so the vertices exist before the
        // triangles that index into them.
        return new Mesh()       //テスト用
        {
            vertices = mesh.vertices,
            uv = mesh.uv,
            uv2 = mesh.uv2,
            uv3 = mesh.uv3,
            uv4 = mesh.uv4,
            triangles = mesh.triangles,
            bindposes = mesh.bindposes,
            boneWeights = mesh.boneWeights,
            bounds = mesh.bounds,
            colors = mesh.colors,
            colors32 = mesh.colors32,
            normals = mesh.normals,
            subMeshCount = mesh.subMeshCount,
            tangents = mesh.tangents
        };
    }
}
