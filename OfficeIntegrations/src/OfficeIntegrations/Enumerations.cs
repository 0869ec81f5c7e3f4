/*
 * Declares an add-in failure callback and Office release values.
 */
namespace OfficeIntegrations
{
   public delegate void AddinException(object addin);

   public enum enumVersionOffice
    {
        v2003,
        v2007,
        v2010,
        v2013,
        undefined
    }
}
