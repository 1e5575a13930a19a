using System.Collections.Generic;

namespace DalraVan.Modules.Notification.Classes;

/// <summary>
/// A source of recipients to pick from, adapted to the shared
/// <see cref="Recipient"/> shape.
/// </summary>
public interface IRecipientSource
{
    /// <summary>Identifier of the source.</summary>
    string Key { get; }

    /// <summary>Human-readable name of the source.</summary>
    string Title { get; }

    /// <summary>
    /// Returns the available recipients under <paramref name="filter"/>.
    /// </summary>
    IEnumerable<Recipient> Fetch(RecipientFilter filter);
}
