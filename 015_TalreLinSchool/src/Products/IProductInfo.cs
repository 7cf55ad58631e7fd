namespace TalreLin.School.Products
{
    /// <summary>
    /// Name, resource directory and year of a product.
    /// </summary>
    public interface IProductInfo
    {
	    /// <summary>
	    /// Product Name
	    /// </summary>
        string Name { get; }

        /// <summary>
        /// Product resource directory
        /// </summary>
        string ResourcesDirectory { get; }

	    /// <summary>
	    /// Product Anniversary Year
	    /// </summary>
        int Year { get; }
    }
}
