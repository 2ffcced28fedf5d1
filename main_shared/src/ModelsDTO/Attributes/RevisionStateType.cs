/*
 * Revision states of an item, from Inactive at zero to Revised.
 */
namespace main_shared.ModelsDTO.Attributes
{
    public enum RevisionStateType
    {
        Inactive = 0,
        NotRevised = 1,
        OnRevised = 2,
        Revised = 3
    }
}
