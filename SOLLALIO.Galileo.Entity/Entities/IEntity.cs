namespace SOLLALIO.Galileo.Entity.Entities
{
    /// <summary>
    /// An entity stored in its own table and found by its integer key; the generic repositories
    /// take only these.
    /// </summary>
    public interface IEntity
    {
        int Id { get; set; }
    }
}
