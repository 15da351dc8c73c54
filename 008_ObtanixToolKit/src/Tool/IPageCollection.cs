/*
 * Contracts for an ordered set of pages. Pages can be inserted before or after an existing page,
 * deleted, moved to an index, looked up by Guid and checked for availability, and each such change
 * raises its own event. A narrower internal interface offers only the lookup by Guid.
 */
using System;
using Obtanix.ToolKit.ToolGraph;

namespace Obtanix.ToolKit.Tool
{
public interface IPageCollection : IDisposable
{
    event Action<IPageCollection, Page> PageAdded;
    event Action<IPageCollection, Page> PageDeleted;
    event Action<IPageCollection, Page> PageMoved;
    event Action<IPageCollection, Page> PageNameChanged;

    int PageCount { get; }

    NodeEnumerator<Page> GetEnumerator();

    void InsertNewPageBefore(Page page);
    void InsertNewPageAfter(Page page);
    void DeletePage(Page page);

    Page GetPage(Guid pageGuid);
    void MovePage(Page page, int destinationIndex);
    int GetIndexOf(Page page);

    bool IsPageAvailable(Guid pageGuid);
}

// Breaking cyclic dependency between Tool.ParameterGroupControl and UI.ParameterGroupControlView while it is broken...
internal interface IPageProvider
{
    Page GetPage(Guid pageGuid);
}
}
