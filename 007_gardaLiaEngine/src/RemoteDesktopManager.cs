/*
 * Callbacks delivering an emergency address or its provisioning status to subscribers.
 */
namespace gardaLia.Engine
{
public delegate void EmergencyAddressEvent(EmergencyAddress emergencyAddress);
public delegate void ProvisionStatusEvent(EmergencyAddressProvisionStatus emergencyAddressProvisionStatus);
}
