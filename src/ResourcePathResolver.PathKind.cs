internal sealed partial class ResourcePathResolver {
	/// <summary>
	/// The kinds of indexed resource file; each picks the id format and file suffix in
	/// ResolveIndexedPath, and the last is the one kind ResolveSuffixedPath accepts.
	/// </summary>
	public enum PathKind {
		Zone,
		Model,
		Animation,
		モーションファイルだけ検証MTN,
		Collision,
		Section,
		Sound,
		Material,
		Texture
	}
}
