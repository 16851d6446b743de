namespace SOLLALIO.Galileo.Model
{
    /// <summary>
    /// The score of a completed team assessment in one question category.
    /// </summary>
    public class CategoryResultsDTO
    {
        public int CategoryId { get; set; }
        public string CategoryName { get; set; }
        public double Score { get; set; }
    }
}
