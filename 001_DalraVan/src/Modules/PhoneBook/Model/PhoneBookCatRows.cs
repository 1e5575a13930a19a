namespace Modules.PhoneBook.Model
{
    /// <summary>
    /// A phonebook_cats row as the category form writes it; the property names are the columns.
    /// </summary>
    public class dw<T1, T2, T3>
    {
        public T1 title { get; }
        public T2 user_id { get; }
        public T3 parent_id { get; }

        public dw(T1 title, T2 user_id, T3 parent_id)
        {
            this.title = title;
            this.user_id = user_id;
            this.parent_id = parent_id;
        }
    }

    /// <summary>
    /// A starter phonebook_cats row as the seed writes it; the property names are the columns.
    /// </summary>
    public class dn<T1, T2>
    {
        public T1 user_id { get; }
        public T2 title { get; }

        public dn(T1 user_id, T2 title)
        {
            this.user_id = user_id;
            this.title = title;
        }
    }
}
