namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// The user's staff discount card (Get_Staff_Discount_Card).
    /// </summary>
    public class StaffDiscountCard
    {
        public int Id { get; set; }
        public string Card_Type { get; set; }
        public int? Cloud_Object_Id { get; set; }
        public string Discount_Card_Number { get; set; }
    }
}
