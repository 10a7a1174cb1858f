/*
 * Builds a character's visible equipment on an existing body object. It loads the weapon and part
 * prefabs named by item IDs, rebinds each part's skinned mesh to the body's bones, and then does
 * one of two things: it keeps the parts as separate renderers, or it merges them into one skinned
 * mesh with a packed texture atlas. Combine drives the work. It calls CombineBone to fill the
 * shared bones, bindposes and bone-weight lists and to size meshIndex, and then
 * CombineSkinnedMesh, which uses those lists and clears them. The materials array and itemsData
 * persist between calls, and Despawn releases the loaded textures, cubemaps and materials.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CombineCharacter
{
	bool is_combine;
	bool is_player;
	/// <summary>
	/// Holds the vertex count of each part in merge order, written by CombineSkinnedMesh and read
	/// back to find which atlas rect a merged vertex belongs to; CombineBone sizes it and
	/// CombineSkinnedMesh sets it to null after use.
	/// </summary>
	int[] meshIndex;
	/// <summary>
	/// Slot 0 is the weapon material; slot 1 is the merged armor material, or slots 1 onward are
	/// the per-part materials when not merging. Created lazily with 2 or 6 slots by Combine and
	/// reused until Despawn destroys them.
	/// </summary>
	Material[] materials;
	readonly string Weapon_Shader = "Reflective/Bumped Specular";
	readonly string Armor_Shader = "Transparent/Cutout/Bumped Specular Alpha";
	readonly string Comrade_Shader = "Custom/rimlight";
	/// <summary>
	/// Vendor IDs as hex text, parsed with base 16 in the format properties and compared with
	/// SystemInfo.graphicsDeviceVendorID.
	/// </summary>
	readonly string Qualcomm_Adreno_ID = "0x5143";
	readonly string Qualcomm_Adreno_Name = "Adreno";
	readonly string ARM_Mali_ID = "0x13B5";
	readonly string ARM_Mali_Name = "Mali";
	readonly string nVidia_Tegra_ID = "0x10DE";
	readonly string nVidia_Tegra_Name = "Tegra";
	readonly string Imagination_PowerVR_ID = "0x1295";
	readonly string Imagination_PowerVR_Name = "PowerVR";
	/// <summary>
	/// Filled by CombineBone only when merging and emptied by CombineSkinnedMesh; bones and
	/// bindposes must stay in the same order, because a remapped index n in a bone weight refers to
	/// bones[n] and bindposes[n].
	/// </summary>
	List<Transform> bones = new List<Transform>();
	List<BoneWeight> boneWeights = new List<BoneWeight>();
	List<Matrix4x4> bindposes = new List<Matrix4x4>();
	/// <summary>
	/// Index 0 holds the weapon item and later entries hold the parts in the order given.
	/// </summary>
	protected List<SecureSDataItem> itemsData = new List<SecureSDataItem>();

	/// <summary>
	/// Format of the merged color atlas, chosen from the GPU: each branch matches the device name
	/// or the vendor ID, and the first match wins, so a GPU that passes two tests gets the earlier
	/// format; unmatched GPUs fall back to ETC2.
	/// </summary>
	TextureFormat Texture_Format
	{
		get {
			int device_id = SystemInfo.graphicsDeviceVendorID;
			string device_name = SystemInfo.graphicsDeviceName;
			if (device_name.Contains(Qualcomm_Adreno_Name, true) || device_id == Convert.ToInt32(Qualcomm_Adreno_ID, 16))
			{
				return TextureFormat.ATC_RGBA8;
			}
			else if (device_name.Contains(ARM_Mali_Name, true) || device_id == Convert.ToInt32(ARM_Mali_ID, 16))
			{
				return TextureFormat.ASTC_RGBA_4x4;
			}
			else if (device_name.Contains(nVidia_Tegra_Name, true) || device_id == Convert.ToInt32(nVidia_Tegra_ID, 16))
			{
				return TextureFormat.DXT5;
			}
			else if (device_name.Contains(Imagination_PowerVR_Name, true) || device_id == Convert.ToInt32(Imagination_PowerVR_ID, 16))
			{
				return TextureFormat.PVRTC_RGBA4;
			}
			else
			{
				return TextureFormat.ETC2_RGBA8;
			}
		}
	}

	/// <summary>
	/// Same vendor tests in the same order as Texture_Format, but with formats without alpha, for
	/// the merged normal atlas.
	/// </summary>
	TextureFormat Normal_Format
	{
		get {
			int device_id = SystemInfo.graphicsDeviceVendorID;
			string device_name = SystemInfo.graphicsDeviceName;
			if (device_name.Contains(Qualcomm_Adreno_Name, true) || device_id == Convert.ToInt32(Qualcomm_Adreno_ID, 16))
			{
				return TextureFormat.ATC_RGB4;
			}
			else if (device_name.Contains(ARM_Mali_Name, true) || device_id == Convert.ToInt32(ARM_Mali_ID, 16))
			{
				return TextureFormat.ASTC_RGB_4x4;
			}
			else if (device_name.Contains(nVidia_Tegra_Name, true) || device_id == Convert.ToInt32(nVidia_Tegra_ID, 16))
			{
				return TextureFormat.DXT5;
			}
			else if (device_name.Contains(Imagination_PowerVR_Name, true) || device_id == Convert.ToInt32(Imagination_PowerVR_ID, 16))
			{
				return TextureFormat.PVRTC_RGB4;
			}
			else
			{
				return TextureFormat.ETC2_RGB;
			}
		}
	}

	/// <summary>
	/// Equips player_body with the weapon and the listed parts and returns the same body object.
	/// The weapon is looked up first so it sits at itemsData[0].
	/// </summary>
	public GameObject Combine(bool isCombineSkin, bool is_player, GameObject player_body, int weapon, params int[] parts)
	{
		this.is_player = is_player;
		this.is_combine = isCombineSkin;

		itemsData.Clear();
		SecureSDataItem w = SystemDataMgr.Instance.ItemMgr.Find(weapon);
		itemsData.Add(w);
		GameObject wp = ResourcesMgr.LoadResource(Util.AppendString("Player/Parts/", w.Type, '/', w.Prefab)) as GameObject;

		List<GameObject> pts = new List<GameObject>();
		Dictionary<string, string> textures = new Dictionary<string, string>();
		Dictionary<string, string> normals = new Dictionary<string, string>();
		for (int i = 0, length = parts.Length; i < length; ++i)
		{
			int ID = parts[i];
			var itemData = SystemDataMgr.Instance.ItemMgr.Find(ID);
			itemsData.Add(itemData);
			// Keyed by prefab name because CombineBone renames each part's renderer to its prefab
			// name, which is how texture names are found again later; two parts with the same
			// prefab make Dictionary.Add throw.
			textures.Add(itemData.Prefab, itemData.Texture);
			normals.Add(itemData.Prefab, itemData.Normal);
			pts.Add(ResourcesMgr.LoadResource(Util.AppendString("Player/Parts/", itemData.Type, '/', itemData.Prefab)) as GameObject);
		}

		List<SkinnedMeshRenderer> rps = new List<SkinnedMeshRenderer>();
		// Instantiates the parts under the body and collects their renderers in rps, in part
		// order.
		CombineBone(isCombineSkin, player_body, pts.ToArray(), ref rps);
		pts.Clear();
		pts = null;

		if (isCombineSkin)
		{
			if (materials == null)
			{
				materials = new Material[2];
			}

			// Runs before the per-part renderers are destroyed, because it reads their meshes,
			// transforms and names.
			CombineSkinnedMesh(player_body, rps, textures, normals);
			for (int i = 0, length = rps.Count; i < length; ++i)
			{
				SkinnedMeshRenderer smr = rps[i];
				UnityEngine.Object.DestroyImmediate(smr.gameObject, true);
			}
			rps.Clear();
			rps = null;

			// Armor textures are now baked into the atlas, so the separate copies are unloaded;
			// normals were only loaded for the player.
			for (int i = 0, length = itemsData.Count; i < length; ++i)
			{
				SecureSDataItem item = itemsData[i];
				if (item.Category == BMNet.ItemCategory.Armor)
				{
					ResourcesMgr.UnLoadResource(Util.AppendString("Player/Parts/Textures/", item.Texture));
					if (is_player)
					{
						ResourcesMgr.UnLoadResource(Util.AppendString("Player/Parts/Textures/", item.Normal));
					}
				}
			}
		}
		else
		{
			if (materials == null)
			{
				materials = new Material[6];
			}

			if (is_player)
			{
				Cubemap cm = ResourcesMgr.LoadResource("Player/Parts/Cubemap/Cubemap_Armor") as Cubemap;
				for (int i = 0, length = rps.Count; i < length; ++i)
				{
					SkinnedMeshRenderer smr = rps[i];
					// Part i uses slot i + 1 because slot 0 belongs to the weapon, so six slots
					// leave room for five parts.
					if (materials[i + 1] == null)
					{
						materials[i + 1] = new Material(Shader.Find(Armor_Shader));
					}
					Material material = materials[i + 1];
					material.mainTexture = ResourcesMgr.LoadResource(Util.AppendString("Player/Parts/Textures/", textures[smr.name])) as Texture2D;
					material.SetTexture("_BumpMap", ResourcesMgr.LoadResource(Util.AppendString("Player/Parts/Textures/", normals[smr.name])) as Texture2D);
					material.SetTexture("_Cube", cm);
					material.SetFloat("_Cutoff", 0.005f);     
					smr.material = material;
				}
			}
			else
			{
				for (int i = 0, length = rps.Count; i < length; ++i)
				{
					SkinnedMeshRenderer smr = rps[i];
					if (materials[i + 1] == null)
					{
						materials[i + 1] = new Material(Shader.Find(Comrade_Shader));
					}
					Material material = materials[i + 1];
					smr.material = material;
					// Non-player parts load a texture named after the prefab itself rather than
					// the item's texture entry, and get no normal map or cubemap.
					smr.material.mainTexture = ResourcesMgr.LoadResource(Util.AppendString("Player/Parts/Textures/", smr.name)) as Texture2D;
				}
			}
			rps.Clear();
			rps = null;
		}

		Texture2D wtt = ResourcesMgr.LoadResource(Util.AppendString("Player/Parts/Textures/", w.Texture)) as Texture2D;

		Material wm = null;
		if (is_player)
		{
			if (materials[0] == null)
			{
				materials[0] = new Material(Shader.Find(Weapon_Shader));
			}
			wm = materials[0];
			wm.mainTexture = wtt;
			wm.SetTexture("_BumpMap", ResourcesMgr.LoadResource(Util.AppendString("Player/Parts/Textures/", w.Normal)) as Texture2D);
			wm.SetTexture("_Cube", ResourcesMgr.LoadResource("Player/Parts/Cubemap/Cubemap_Weapon") as Cubemap);
		}
		else
		{
			if (materials[0] == null)
			{
				materials[0] = new Material(Shader.Find(Comrade_Shader));
			}
			wm = materials[0];
			wm.mainTexture = wtt;
		}
		// Each child of the weapon prefab is named after a body transform; a copy of that child's
		// first child is attached there with zero offset, no rotation and unit scale, and only its
		// mesh renderers on the player_shadows layer get the weapon material.
		Transform rbt = wp.transform;
		int childCount = rbt.childCount;
		for (int i = 0; i < childCount; ++i)
		{
			Transform rbc = rbt.GetChild(i);
			Transform ppc = player_body.transform.FindRecursively(rbc.name);

			Transform wc = UnityEngine.Object.Instantiate(rbc.GetChild(0)) as Transform;
			MeshRenderer[] rs = wc.GetComponentsInChildren<MeshRenderer>();
			for (int j = 0, length = rs.Length; j < length; ++j)
			{
				Renderer r = rs[j];
				if (r.gameObject.layer.Equals(LayerMask.NameToLayer("player_shadows")))
				{
					r.material = wm;
				}
			}
			wc.parent = ppc;
			wc.localPosition = Vector3.zero;
			wc.localRotation = Quaternion.identity;
			wc.localScale = Vector3.one;
		}
		return player_body;
	}

	//合并骨头--必须组合身体                   
	protected void CombineBone(bool isCombineSkin, GameObject player_body, GameObject[] parts, ref List<SkinnedMeshRenderer> parts_instance)
	{
		// Maps a bone name to its index in the shared bones list. It is rebuilt on each call, so
		// the indices match bones because CombineSkinnedMesh leaves bones empty.
		Dictionary<string, int> boneToIndex = new Dictionary<string, int>();
		int totalMesh = 0, currentBoneIndex = 0;
		for (int i = 0, length = parts.Length; i < length; ++i)
		{
			GameObject part = parts[i];
			GameObject part_instance = UnityEngine.Object.Instantiate(part,Vector3.zero,Quaternion.identity) as GameObject;

			Transform pb_tr = player_body.transform;
			SkinnedMeshRenderer part_smr = part_instance.GetComponentInChildren<SkinnedMeshRenderer>();
			part_smr.transform.parent = pb_tr;
			// Renamed to the prefab name so that the texture and normal dictionaries can be read
			// by renderer name.
			part_smr.name = part.name;
			parts_instance.Add(part_smr);

			List<Transform> bs = new List<Transform>();
			for (int j = 0, bs_length = part_smr.bones.Length; j < bs_length; ++j)
			{
				Transform ebc = part_smr.bones[j];
				// Bones are matched to the body's skeleton by name, and a bone with no match is
				// skipped; when not merging, this leaves bs shorter than the original bone array.
				Transform ebc_trans = pb_tr.FindRecursively(ebc.name);
				if (ebc_trans != null)
				{
					if (isCombineSkin)
					{
						// A bone shared by several parts is added once and keeps the index it
						// first got, so every part's weights point to the same body bone.
						if (bones.Contains(ebc_trans))
						{
							continue;
						}
						else
						{
							bones.Add(ebc_trans);
							boneToIndex.Add(ebc.name, currentBoneIndex++);

							// Bind pose of the bone relative to the body root, taken from the part
							// copy's bone, which was instantiated at the origin with no rotation.
							bindposes.Add(ebc.worldToLocalMatrix * pb_tr.localToWorldMatrix);
						}
					}
					else
					{
						bs.Add(ebc_trans);
					}
				}
			}

			if (isCombineSkin)
			{
				// Each weight's four indices are translated from the part's own bone order to the
				// shared order by bone name, and the weights are appended part by part, matching
				// the merged mesh's vertex order; a bone absent from the body has no dictionary
				// entry, so its lookup throws.
				for (int k = 0; k < part_smr.sharedMesh.boneWeights.Length; ++k)
				{
					BoneWeight weight = part_smr.sharedMesh.boneWeights[k];
					weight.boneIndex0 = boneToIndex[part_smr.bones[weight.boneIndex0].name];
					weight.boneIndex1 = boneToIndex[part_smr.bones[weight.boneIndex1].name];
					weight.boneIndex2 = boneToIndex[part_smr.bones[weight.boneIndex2].name];
					weight.boneIndex3 = boneToIndex[part_smr.bones[weight.boneIndex3].name];
					boneWeights.Add(weight);
				}
			}
			else
			{
				part_smr.bones = bs.ToArray();
			}

			// The root bone moves onto the body's transform of the same name; CombineSkinnedMesh
			// reuses the first part's root bone for the merged renderer.
			part_smr.rootBone = pb_tr.FindRecursively(part_smr.rootBone.name);
			totalMesh += part_smr.sharedMesh.subMeshCount;
			UnityEngine.Object.DestroyImmediate(part_instance, true);
		}
		meshIndex = new int[totalMesh];
	}

	/// <summary>
	/// Merges the part renderers into one skinned mesh under player_body. It must follow
	/// CombineBone in the same Combine call.
	/// </summary>
	protected void CombineSkinnedMesh(GameObject player_body, List<SkinnedMeshRenderer> parts, Dictionary<string, string> parts_textures, Dictionary<string, string> parts_normals)
	{
		List<Texture2D> textures = new List<Texture2D>();
		List<Texture2D> normals = null;
		if (is_player)
		{
			normals = new List<Texture2D>();
		}
		List<CombineInstance> combineInstances = new List<CombineInstance>();
		List<Vector4> tangents = new List<Vector4>();
		int count = 0, total = 0;
		for (int i = 0, length = parts.Count; i < length; ++i)
		{
			SkinnedMeshRenderer smr = parts[i];
			CombineInstance ci = new CombineInstance();
			ci.mesh = smr.sharedMesh;
			// One entry per part, in the same order as the combine instances and atlas textures,
			// so the UV pass can tell which part a vertex came from.
			meshIndex[count++] = ci.mesh.vertexCount;
			ci.transform = smr.transform.localToWorldMatrix;
			combineInstances.Add(ci);
			total += smr.sharedMesh.vertexCount;
			textures.Add(ResourcesMgr.LoadResource(Util.AppendString("Player/Parts/Textures/", parts_textures[smr.name])) as Texture2D);
			if (is_player)
			{
				normals.Add(ResourcesMgr.LoadResource(Util.AppendString("Player/Parts/Textures/", parts_normals[smr.name])) as Texture2D);
			}
			// Tangents are concatenated in part order, the same order in which CombineMeshes
			// appends vertices.
			tangents.AddRange(smr.sharedMesh.tangents);
		}

		Cubemap cubemap = null;
		if (is_player)
		{
			cubemap = ResourcesMgr.LoadResource("Player/Parts/Cubemap/Cubemap_Armor") as Cubemap;
		}

		GameObject obj = new GameObject("Combined Skinned Mesh");
		obj.transform.parent = player_body.transform;
		obj.layer = LayerMask.NameToLayer("player_shadows");

		Mesh finalMesh = new Mesh();
		finalMesh.MarkDynamic();
		finalMesh.CombineMeshes(combineInstances.ToArray());
        combineInstances.Clear();

        combineInstances = null;

		// Assigned after CombineMeshes, so these arrays line up with the merged vertices, with
		// bind poses lining up with the bones; the shared lists are cleared for the next Combine.
		finalMesh.boneWeights = boneWeights.ToArray();
		boneWeights.Clear();

		finalMesh.bindposes = bindposes.ToArray();
		bindposes.Clear();

		finalMesh.tangents = tangents.ToArray();
		tangents.Clear();
		tangents = null;

		finalMesh.RecalculateNormals();
		finalMesh.RecalculateBounds();

		// 128x128 is only a starting size: PackTextures resizes the texture to fit the inputs with
		// no padding and returns each input's rect in 0 to 1 UV space, in input order.
		Texture2D combinedTexture = new Texture2D(128, 128, Texture_Format, true);
		var rects = combinedTexture.PackTextures(textures.ToArray(), 0);
		textures.Clear();
		textures = null;
		combinedTexture.wrapMode = TextureWrapMode.Clamp;
		combinedTexture.filterMode = FilterMode.Bilinear;
		combinedTexture.anisoLevel = 2;
		combinedTexture.Apply(true);

		Texture2D combinedNormal = null;
		if (is_player)
		{
			combinedNormal = new Texture2D(128, 128, Normal_Format, true);
			// The returned rects are not kept; the merged UVs are remapped from the color atlas
			// rects only.
			combinedNormal.PackTextures(normals.ToArray(), 0);
			normals.Clear();
			normals = null;
			combinedNormal.wrapMode = TextureWrapMode.Clamp;
			combinedNormal.filterMode = FilterMode.Trilinear;
			combinedNormal.anisoLevel = 2;
			combinedNormal.Apply(true);
		}

		Vector2[] orgUVs = finalMesh.uv;
		Vector2[] uvs = new Vector2[orgUVs.Length];
		int ind = 0, indMesh = 0;
		// Walks the vertices in order; when i reaches the running boundary indMesh, ind advances
		// and rects[ind - 1] becomes the current part's rect. For parts of 100 and 50 vertices,
		// vertices 0 to 99 use rects[0] and vertices 100 to 149 use rects[1].
		for (int i = 0; i < uvs.Length; ++i)
		{
			if (i >= indMesh)
			{
				ind++;
				indMesh += meshIndex[ind - 1];
			}

			// A coordinate above 1 is shifted down once, so 1.25 becomes 0.25; Mathf.Lerp clamps
			// its factor to 0..1, so values below 0 or still above 1 land on the rect's edge.
			float u_x = orgUVs[i].x > 1 ? orgUVs[i].x - 1 : orgUVs[i].x;
			float u_y = orgUVs[i].y > 1 ? orgUVs[i].y - 1 : orgUVs[i].y;

			// Scales the part UV into its atlas rect: with xMin 0.5, xMax 1 and u 0.5, the new u
			// is 0.75.
			uvs[i].x = Mathf.Lerp(rects[ind - 1].xMin, rects[ind - 1].xMax, u_x);
			uvs[i].y = Mathf.Lerp(rects[ind - 1].yMin, rects[ind - 1].yMax, u_y);
		}
		finalMesh.uv = uvs;

		meshIndex.Initialize();
		meshIndex = null;
		uvs.Initialize();
		uvs = null;
		orgUVs.Initialize();
		orgUVs = null;

		SkinnedMeshRenderer resultSMR = obj.AddComponent<SkinnedMeshRenderer>();
		resultSMR.sharedMesh = finalMesh;

		Material material = null;
		if (is_player)
		{
			if (materials[1] == null)
			{
				materials[1] = new Material(Shader.Find(Armor_Shader));
			}
			material = materials[1];
			material.mainTexture = combinedTexture;
			material.SetTexture("_BumpMap", combinedNormal);
			material.SetTexture("_Cube", cubemap);
			material.SetFloat("_Cutoff", 0.005f);
		}
		else
		{
			if (materials[1] == null)
			{
				materials[1] = new Material(Shader.Find(Comrade_Shader));
			}
			material = materials[1];
			material.mainTexture = combinedTexture;
		}
		resultSMR.material = material;
		// Bones keep the order in which CombineBone added them, which the remapped weights and
		// bind poses rely on; the list is then cleared.
		resultSMR.bones = bones.ToArray();
		bones.Clear();
		resultSMR.rootBone = parts[0].rootBone;
		resultSMR.receiveShadows = false;
		resultSMR.useLightProbes = true;
	}

    /// <summary>
    /// Releases what Combine loaded (cubemaps for the player, part textures and the cached
    /// materials) and then forces a garbage collection.
    /// </summary>
    public void Despawn()
	{
		if (is_player)
		{
			ResourcesMgr.UnLoadResource(Util.AppendString("Player/Parts/Cubemap/Cubemap_Weapon"));
			ResourcesMgr.UnLoadResource(Util.AppendString("Player/Parts/Cubemap/Cubemap_Armor"));
		}

		// Walks itemsData backwards and stops before index 0, so the weapon entry stays in the
		// list and this loop does not unload its textures. Armor textures are skipped when the
		// last Combine merged them, because Combine already unloaded those.
		for (int i = itemsData.Count - 1; i > 0; --i)
		{
			SecureSDataItem item = itemsData[i];
			itemsData.Remove(item);
			if (!is_combine || item.Category != BMNet.ItemCategory.Armor)
			{
				ResourcesMgr.UnLoadResource(Util.AppendString("Player/Parts/Textures/", item.Texture));
				if (is_player)
				{
					ResourcesMgr.UnLoadResource(Util.AppendString("Player/Parts/Textures/", item.Normal));
				}
			}
		}

		if (materials != null)
		{
			for(int i =0; i< materials.Length;++i)
			{
				// After every material is destroyed, materials is set to null, so the next Combine
				// creates a new array sized for its mode.
				GameObject.Destroy(materials[i]);
			}
			materials = null;
		}
        System.GC.Collect();
    }
}
