using System;

namespace SOLLALIO.Framework.Data
{
    /// <summary>
    /// Contract for persisted records; BusinessObjectExpressionConverter maps IBusinessObject
    /// members onto the members of this interface by matching names.
    /// </summary>
    public interface IModel
    {
        /// <summary>
        /// Get or sets the account which originally created the record.
        /// </summary>
        int CreatedByUserId { get; set; }

        /// <summary>
        /// Gets or sets the UTC datetime the record was initially created.
        /// </summary>
        DateTime? DateCreatedUTC { get; set; }

        /// <summary>
        /// Gets or sets the UTC datetime the record was last updated or modified.
        /// </summary>
        DateTime? DateModifiedUTC { get; set; }

        /// <summary>
        /// Gets or sets the name for system generated identifer.
        /// <para>Full preformatted name of the entity. This value of this property does not yet exist when a new business object is created, not yet stored on the database.</para>
        /// </summary>
        int Id { get; set; }

        /// <summary>
        /// Get or sets the account which modified the record in the system.
        /// </summary>
        int ModifiedByUserId { get; set; }
    }
}
