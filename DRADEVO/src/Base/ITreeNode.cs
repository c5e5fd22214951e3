namespace DRADEVO.Base
{
	/// <summary>
	/// Interface para que un TreeNode pueda acceder a su padre implícitamente.
	/// </summary>
	public interface ITreeNode
	{
		ITreeNode ParentNode { get; set; }
	}
}
