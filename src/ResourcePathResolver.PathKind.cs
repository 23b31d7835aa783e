internal sealed partial class ResourcePathResolver {
	/// <summary>
	/// The kinds of indexed resource file; each picks the id format and file suffix in
	/// ResolveIndexedPath, and the last is the one kind ResolveSuffixedPath accepts.
	/// </summary>
	public enum PathKind {
		週別MON,
		基本BD,
		モーションMTN,
		モーションファイルだけ検証MTN,
		モーションファイルだけ検証MTO,
		表情リップシンク,
		表情瞬き,
		表情リップシンク表情瞬き用拡張,
		射撃武器用見えない関節状態SOT
	}
}
