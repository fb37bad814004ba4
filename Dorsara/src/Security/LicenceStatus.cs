/*
 * Licence check outcomes: missing, valid, or present but not valid.
 */
namespace Dorsara.Security
{
	enum LicenceStatus{ licenceNonExistent, licenceValid, licenceNotValid};
}
