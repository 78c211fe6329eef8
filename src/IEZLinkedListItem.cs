/// <summary>
/// Item of a doubly linked list, exposing settable links to its previous and next items.
/// </summary>
public interface IEZLinkedListItem<T>
{
	T prev { set; get; }
	T next { set; get; }
}
