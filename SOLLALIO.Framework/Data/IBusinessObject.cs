using System;
using System.Threading.Tasks;
using System.ComponentModel;
using SOLLALIO.Framework.Validation;

namespace SOLLALIO.Framework.Data
{
    /// <summary>
    /// The base contract for which all business model entities are initially established by.
    /// <para>Provides a means for post-constructing business entities based on additional contracts.</para>
    /// </summary>
    public interface IBusinessObject : IValidateable, INotifyPropertyChanged, IDisposable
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

        /// <summary>
        /// Deletes this instance of the business/domain object.
        /// </summary>
        void Delete();

        /// <summary>
        /// Deletes this instance of the business/domain object asynchronously.
        /// </summary>
        /// <returns>A new <see cref="Task"/> representing the asynchronous operation.</returns>
        Task DeleteAsync();

        /// <summary>
        /// Loads this instance of the business/domain object.
        /// </summary>
        void LoadById(int id);

        /// <summary>
        /// Loads this instance of the business/domain object asynchronously.
        /// </summary>
        /// <param name="id">The identifier of the object to load.</param>
        /// <returns>A new <see cref="Task"/> representing the asynchronous operation.</returns>
        Task LoadByIdAsync(int id);

        /// <summary>
        /// Persists the current state information of the object to the database.
        /// </summary>
        void Save();


        /// <summary>
        /// Persists the current state information of the object to the database asynchronously.
        /// </summary>
        /// <returns>A new <see cref="Task"/> representing the asynchronous operation.</returns>
        Task SaveAsync();
    }
}
