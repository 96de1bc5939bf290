// Stand-in for the recyclable scroll rect package (PolyAndCode.UI), which is not part of the
// project: only the cell interface that a project file names.
namespace PolyAndCode.UI
{
    public interface ICell { }
}
