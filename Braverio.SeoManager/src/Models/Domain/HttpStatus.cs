/*
 * Names HTTP statuses whose ordinals aren't the codes: Status302 is 4.
 */
namespace Braverio.SeoManager.Models.Domain
{
	public enum HttpStatus
    {
		Status200 = 0,
		Status301 = 1,
		Status404 = 2,
		Status410 = 3,
		Status302 = 4
	}
}
