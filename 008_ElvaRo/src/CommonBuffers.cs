/*
 * Holds the shared building blocks of the rendering code: two 16-byte vertex layouts, the abstract
 * BufType render object with its disposal and validity helpers, an engine exception carrying a
 * typed message, draw settings, and MeshNode. MeshNode forms a singly linked chain of geometry
 * pieces. Each node keeps index lists into a GeometryData and expands them into per-vertex
 * position, normal and texture lists. SpawnNull and MeshNode.DisposeAll walk lists and chains to
 * dispose every buffer they reach. A small extension converts a PointFloat into a SharpDX Size2F.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting;
using SharpDX;

/// <summary>
/// Three floats of position plus a 4-byte int give the 16 bytes in SizeInBytes.
/// </summary>
struct PositionIndexVertex : IVertex {
	public Vector3 position;
	public int index;
	public const int SizeInBytes = 16;
	public PositionIndexVertex(float x, float y, float z, int index) {
		position.X = x;
		position.Y = y;
		position.Z = z;
		this.index = index;
	}
	public PositionIndexVertex(Vector3 position, int index) {
		this.position = position;
		this.index = index;
	}

	/// <summary>
	/// Implemented explicitly, so Position is reached only through IVertex.
	/// </summary>
	Vector3 IVertex.Position {
		get {
			return position;
		}

		set {
			position = value;
		}
	}
}
struct PositionValueVertex : IVertex {
	public Vector3 position;
	public float value;
	public const int SizeInBytes = 16;
	public PositionValueVertex(float x, float y, float z, float value) {
		position.X = x;
		position.Y = y;
		position.Z = z;
		this.value = value;
	}
	/// <summary>
	/// The int value is stored converted to float.
	/// </summary>
	public PositionValueVertex(Vector3 position, int value) {
		this.position = position;
		this.value = value;
	}

	Vector3 IVertex.Position {
		get {
			return position;
		}

		set {
			position = value;
		}
	}
}
/// <summary>
/// Every instance takes the next value of a static id counter, and bufTypeObjCounter tracks
/// instances that are not yet disposed.
/// </summary>
abstract class BufType : RenderObject, IDisposable {
	private bool finalized;
	private static ulong idCounter;
	private static ulong bufTypeObjCounter;
	private ulong thisIx;
	internal int startIndex;
	internal int elementCount;
	internal float scale;
	internal bool isValid;
	public virtual void SetUpdateFlag() {
		dirty = true;
	}
	public bool dirty { get; set; } = false;
	public bool voertex_dirty { get; set; } = false;
	/// <summary>
	/// Starts true while the other dirty flags start false.
	/// </summary>
	public bool mapped_buffer_dirty { get; set; } = true;
	
	private bool disposed = false;
	protected BufType() {
		// idCounter is raised before it is copied, so the first instance gets id 1.
		thisIx = idCounter = idCounter + 1;
		bufTypeObjCounter++;
	}
	public virtual BufType CloneNoUpdate() {
		return null;
	}
	public void Dispose() {
		GC.SuppressFinalize(this);
		Dispose(true);
	}
	/// <summary>
	/// Undoes a Dispose: clears the disposed flag and re-registers the finalizer that Dispose
	/// suppressed, so the object can be used again.
	/// </summary>
	public virtual void ReinitFinalizer() {
		if (disposed) {
			disposed = false;
			GC.ReRegisterForFinalize(this);
		}
	}
	/// <summary>
	/// Each call lowers the instance count and marks the object disposed; only explicit disposal
	/// runs DisposeRoutine.
	/// </summary>
	protected virtual void Dispose(bool isDisposing) {
		bufTypeObjCounter--;
		disposed = true;
		if (isDisposing) {
			DisposeRoutine();
		}
	}
	public bool IsDisposed => disposed;
	public void Free() {
		Dispose();
	}
	public virtual void DisposeRoutine() {
	}
	[Conditional("DEBUG")]
	public void LogOnErrorOnFinalization() {
	}
	public virtual bool IsChanged(bool softflush = false) {
		return true;
	}
	/// <summary>
	/// Rejects NaN and both infinities, so 1f/0f yields false and any finite value yields true.
	/// </summary>
	public static bool IsValueValid(float value) {
		if (Single.IsNaN(value) || (Single.IsInfinity(value)) || Single.IsNegativeInfinity(value))
			return false;
		return true;
	}
	public void AcceptChanges() {
	}
	/// <summary>
	/// Dispatches on runtime type. A null returns at once, and a BufType is disposed. A list's
	/// elements are each passed through this method recursively, so nested lists and null entries
	/// are handled, and then the list is cleared. A MeshNode chain is walked through next, and each
	/// node's buffer is disposed and nulled. Any other type, including a list element of another
	/// type, throws ArgumentException before the list is cleared.
	/// </summary>
	public static void SpawnNull(object list) {
		if (list == null)
			return;
		if (list is BufType)
			(list as BufType).Dispose();
		else if (list is IList) {
			foreach (object it in list as IList) {
				object nt = it;
				SpawnNull(ref nt);
			}
			(list as IList).Clear();
		} else if (list is MeshNode) {
			for (MeshNode nest = list as MeshNode; nest != null; nest = nest.next) {
				if (nest.buffer != null) {
					nest.buffer.Dispose();
					nest.buffer = null;
				}
			}
		}
		else throw new ArgumentException("Invalid Type");
	}
	/// <summary>
	/// Nulls the caller's variable before disposing, so the reference is gone even if disposal
	/// throws.
	/// </summary>
	public static void SpawnNull(ref object list) {
		object holder = list;
		list = null;
		SpawnNull(holder);
	}
	public static void SpawnNull(ref BufType list) {
		BufType holder = list;
		list = null;
		SpawnNull(holder);
	}
	public string name {
		get {
			return myName;
		}
		set {
			// Fires OnMyNameChange only on a real change; since myName starts empty, assigning ""
			// fires nothing.
			if (myName != value) {
				myName = value;
				OnMyNameChange();
			}
		}
	}
	protected virtual void OnMyNameChange() {
	}
	internal string myName = "";
}
class EngineException : Exception {
	internal DateTime timeStamp;
	internal EngineMessageType messageType;
	internal string errorDescription;
	internal string errorDetails;
	internal Exception sourceException;
	[Description("Time stamp of exception.")]
	public DateTime TimeStamp {
		get {
			return timeStamp;
		}
		set {
			timeStamp = value;
		}
	}
	[Description("Engine message type.")]
	public EngineMessageType MessageType {
		get {
			return messageType;
		}
		set {
			messageType = value;
		}
	}
	[Description("Error description.")]
	public string ErrorDescription {
		get {
			return errorDescription;
		}
		set {
			errorDescription = value;
		}
	}
	[Description("Error details.")]
	public string ErrorDetails {
		get {
			return errorDetails;
		}
		set {
			errorDetails = value;
		}
	}
	[Description("Source exception of the this EngineException.")]
	public Exception SourceException {
		get {
			return sourceException;
		}
		set {
			sourceException = value;
		}
	}
	/// <summary>
	/// Without arguments the type is Unknown and the description is that enum value's description.
	/// </summary>
	public EngineException() {
		timeStamp = DateTime.Now;
		messageType = EngineMessageType.Unknown;
		errorDescription = EnumHelper.GetDescription<EngineMessageType>(EngineMessageType.Unknown);
		errorDetails = "";
	}
	public EngineException(EngineMessageType type, string details, DateTime time, Exception source = null)
		: base(string.Concat(EnumHelper.GetDescription<EngineMessageType>(type), "", details), source) {
		messageType = type;
		errorDetails = details;
		timeStamp = time;
		sourceException = source;
		errorDescription = EnumHelper.GetDescription<EngineMessageType>(type);
	}
}
struct StringSet {
	public string name;
	public string[] values;
	public StringSet(string name, string[] values) {
		this.name = name;
		this.values = values;
	}
}
struct DrawSettings {
	public RenderingEngineBase.FigureCommand figureCommand;
	public StringSet names;
	public TextureInfo texture;
	public bool isEnabled;
	public bool isVisible;
	public StringSet secondaryNames;
	public TextureInfo secondaryTexture;
	/// <summary>
	/// Both name sets start with a null name and null values, and the object is neither enabled nor
	/// visible.
	/// </summary>
	public DrawSettings(RenderingEngineBase.FigureCommand command, TextureInfo textureInfo) {
		figureCommand = command;
		texture = textureInfo;
		names = new StringSet(null, null);
		isEnabled = false;
		isVisible = false;
		secondaryNames = new StringSet(null, null);
		secondaryTexture = null;
	}
}
/// <summary>
/// One geometry piece in a chain linked by next; vertexIndices, normalIndices and texCoordIndices
/// point into data, and positions, normals and texCoords hold the values they expand to.
/// </summary>
class MeshNode {
	public List<Vector3> positions;
	public List<Vector3> normals;
	public List<Vector2> texCoords;
	public DrawSettings settings;
	public List<int> vertexIndices;
	public List<int> normalIndices;
	public List<int> texCoordIndices;
	public GeometryContext context;
	public GeometryData data;
	public BufType buffer;
	public MeshNode next;
	public bool isActive;
	public bool hasTransparency;
	public bool isModified;
	public Vector3 center;
	public Vector3[] points;
	public int selectedIndex;
	private bool useNormals;
	/// <summary>
	/// ctr only sets the starting capacity of the six lists; points holds three entries and
	/// selectedIndex starts at -1 for no selection.
	/// </summary>
	public MeshNode(int ctr, GeometryContext owner, bool useNormalsOption = false) {
		positions = new List<Vector3>(ctr);
		normals = new List<Vector3>(ctr);
		texCoords = new List<Vector2>(ctr);
		vertexIndices = new List<int>(ctr);
		normalIndices = new List<int>(ctr);
		texCoordIndices = new List<int>(ctr);
		settings = new DrawSettings(RenderingEngineBase.GetDefaultFigureCommand(), null);
		context = owner;
		next = null;
		points = new Vector3[3];
		selectedIndex = -1;
		useNormals = useNormalsOption;
	}
	/// <summary>
	/// Frees the buffer's resources through DisposeRoutine without marking it disposed or clearing
	/// the reference.
	/// </summary>
	public void ReleaseBufferResources() {
		if (buffer != null)
			buffer.DisposeRoutine();
	}
	public void DisposeAll() {
		DisposeAll(true);
		GC.SuppressFinalize(this);
	}
	/// <summary>
	/// Disposes and nulls this node's buffer, then recurses once per following node, so every
	/// buffer in the chain is released.
	/// </summary>
	private void DisposeAll(bool isDisposing) {
		if (isDisposing) {
			BufType.SpawnNull(ref buffer);
			if (next != null)
				next.DisposeAll();
		}
		buffer = null;
		next = null;
	}
	internal bool HasGeometry() {
		return 0 < vertexIndices.Count;
	}
	/// <summary>
	/// Expands the indices: with vertexIndices [2,0] and Positions [a,b,c], positions becomes
	/// [c,a]. Normals follow normalIndices when present, or else the vertex index when data has
	/// normals. Texture coordinates are added only for indices inside TexCoords, so texCoords can
	/// end up shorter than positions.
	/// </summary>
	internal void UpdateLocalBuffers(GeometryData source) {
		data = source;
		positions.Clear();
		normals.Clear();
		texCoords.Clear();
		positions.Capacity = vertexIndices.Count;
		if (0 < normalIndices.Count) {
			normals.Capacity = normalIndices.Count;
		}
		if (0 < texCoordIndices.Count) {
			texCoords.Capacity = texCoordIndices.Count;
		}
		for (int is_I = 0; is_I < vertexIndices.Count; is_I++) {
			int vertexIndex = vertexIndices[is_I];
			positions.Add(data.Positions[vertexIndex]);
			if (0 < normalIndices.Count)
				normals.Add(data.Normals[normalIndices[is_I]]);
			else if (data.Normals != null && data.Normals.Length > 0)
				normals.Add(data.Normals[vertexIndex]);
			if (is_I < texCoordIndices.Count) {
				if (0 <= texCoordIndices[is_I] && texCoordIndices[is_I] < data.TexCoords.Length)
					texCoords.Add(data.TexCoords[texCoordIndices[is_I]]);
			}
		}
		// When HasNormals is set, the whole Normals array is appended after the per-vertex
		// normals.
		if (data.HasNormals && data.Normals != null && data.Normals.Length > 0) {
			normals.AddRange(data.Normals);
		}
	}
	/// <summary>
	/// Counts nodes from this one to the end of the chain, so a lone node gives 1.
	/// </summary>
	public int GetTreeDepth() {
		int ret = 0;
		for (MeshNode self = this; self != null; self = self.next)
			ret++;
		return ret;
	}
	/// <summary>
	/// Null clears the colour table and transparency. A table whose length differs from Positions
	/// is ignored, and the existing array is reused when the lengths match.
	/// </summary>
	public void ChangeColorTable(int[] ix) {
		if (ix == null) {
			hasTransparency = false;
			data.ClrIndexArray = null;
			return;
		}
		if (ix.Length != data.Positions.Length)
			return;
		if (data.ClrIndexArray == null || data.ClrIndexArray.Length != ix.Length) {
			data.ClrIndexArray = new int[ix.Length];
		}
		System.Array.Copy(ix, data.ClrIndexArray, ix.Length);
		hasTransparency = hasAlphaTransparancy(ix);
	}
	public MeshNode Clone() {
		// Deep-copies the geometry through GetCopy when there is any.
		return Clone(data == null ? null : data.GetCopy());
	}
	/// <summary>
	/// Copies the non-empty index and value lists, but not next, buffer, texture or the normals
	/// option. UpdateLocalBuffers then rebuilds positions, normals and texCoords from cb, replacing
	/// the copied values. Transparency and modified flags start false.
	/// </summary>
	internal MeshNode Clone(GeometryData cb) {
		MeshNode retTree = new MeshNode(1, context);
		retTree.data = cb;
		retTree.settings = new DrawSettings(settings.figureCommand, null);
		retTree.context = context;
		if (texCoordIndices != null && 0 < texCoordIndices.Count) {
			retTree.texCoordIndices = new List<int>(texCoordIndices.Count);
			foreach (int item in texCoordIndices)
				retTree.texCoordIndices.Add(item);
		}
		if (normals != null && 0 < normals.Count) {
			retTree.normals = new List<Vector3>(normals.Count);
			foreach (Vector3 item in normals)
				retTree.normals.Add(item);
		}
		if (texCoords != null && 0 < texCoords.Count) {
			retTree.texCoords = new List<Vector2>(texCoords.Count);
			foreach (Vector2 item in texCoords)
				retTree.texCoords.Add(item);
		}
		if (normalIndices != null && 0 < normalIndices.Count) {
			retTree.normalIndices = new List<int>(normalIndices.Count);
			foreach (int item in normalIndices)
				retTree.normalIndices.Add(item);
		}
		if (vertexIndices != null && 0 < vertexIndices.Count) {
			retTree.vertexIndices = new List<int>(vertexIndices.Count);
			foreach (int item in vertexIndices)
				retTree.vertexIndices.Add(item);
		}
		if (positions != null && 0 < positions.Count) {
			retTree.positions = new List<Vector3>(positions.Count);
			foreach (Vector3 item in positions)
				retTree.positions.Add(item);
		}
		if (retTree.data != null)
			retTree.UpdateLocalBuffers(retTree.data);
		retTree.hasTransparency = false;
		retTree.isModified = false;
		retTree.isActive = isActive;
		return retTree;
	}
	/// <summary>
	/// Builds new geometry from copies of the arrays. With indexArray, that one list serves as the
	/// position, texture and normal indices; without it, positions use 0..n-1, and texture indices
	/// do too when a texture is given. The node's own index lists are then refilled from data,
	/// normals are kept only when useNormals is set, and colours recompute transparency.
	/// </summary>
	internal void BufferPolygonFill(Vector3[] vertices, Vector3[] normalArray, int[] ClrIndexArray, int[] indexArray, Vector2[] texCoordArray, TextureInfo texture) {
		data = new GeometryData(vertices.Length);
		data.HasNormals = useNormals;
		data.Positions = new Vector3[vertices.Length];
		Array.Copy(vertices, data.Positions, vertices.Length);
		if (indexArray != null) {
			data.PositionIndices = new List<int>(indexArray.Length);
			data.PositionIndices.AddRange(indexArray);
			if (texture != null) {
				data.TexCoordIndices = new List<int>(indexArray.Length);
				data.TexCoordIndices.AddRange(indexArray);
			}
			if (normalArray != null) {
				data.NormalIndices = new List<int>(indexArray.Length);
				data.NormalIndices.AddRange(indexArray);
			}
		} else {
			data.PositionIndices.Clear();
			data.PositionIndices.Capacity = vertices.Length;
			for (int ix = 0; ix < vertices.Length; ix++) {
				data.PositionIndices.Add(ix);
				if (texture != null) {
					data.TexCoordIndices.Add(ix);
				}
			}
		}
		vertexIndices.Clear();
		vertexIndices.AddRange(data.PositionIndices);
		texCoordIndices.Clear();
		if (texture != null) {
			texCoordIndices.AddRange(data.TexCoordIndices);
		}
		normalIndices.Clear();
		if (useNormals && normalArray != null) {
			if (0 < data.NormalIndices.Count) {
				normalIndices.AddRange(data.NormalIndices);
			}
			data.Normals = new Vector3[normalArray.Length];
			Array.Copy(normalArray, data.Normals, normalArray.Length);
		}
		if (ClrIndexArray != null) {
			data.ClrIndexArray = new int[ClrIndexArray.Length];
			Array.Copy(ClrIndexArray, data.ClrIndexArray, ClrIndexArray.Length);
			hasTransparency = hasAlphaTransparancy(ClrIndexArray);
		}
		if (texCoordArray != null) {
			data.TexCoords = new Vector2[texCoordArray.Length];
			Array.Copy(texCoordArray, data.TexCoords, texCoordArray.Length);
		}
		settings.texture = texture;
	}
	/// <summary>
	/// Reads the top byte of each packed colour as alpha: 0x80FF0000 gives 0x80, below 0xFF, so the
	/// result is true. The mask drops the sign bits from the shift, and an empty array gives false.
	/// </summary>
	private bool hasAlphaTransparancy(int[] ClrIndexArray) {
		for (int i = 0; i < ClrIndexArray.Length; i++) {
			if (((uint)(ClrIndexArray[i] >> 24) & 0xFF) < 0xFF) {
				return true;
			}
		}
		return false;
	}
}




static class rect {
	/// <summary>
	/// X becomes the width and Y the height.
	/// </summary>
	public static SharpDX.Size2F ToSharpDXSize(this ElvaRo.RenderingDefinitions.PointFloat pt) {
		return new SharpDX.Size2F(pt.X, pt.Y);
	}
}
