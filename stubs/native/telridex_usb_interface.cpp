// Stands in for telridex_usb_interface, the suit hub's native USB library that HubConfiguration
// declares (libName). There is no hub here: it answers as a machine with no hub plugged in. No port
// is listed, and every call on a port answers as when that port cannot be opened: -1 where a status
// is returned, error set (never 0, NONE, nor 1, HASH_MISMATCH) in the UUID and upgrade structs,
// which are all their callers read. The logger and the hub log hold nothing.
#include <cstdint>
#include <cstring>

// The C# layouts (sequential, ANSI strings as char arrays); only the fields written are named.
struct ComPort { char portName[40]; int32_t product; };
struct ComData { int32_t comsCount; ComPort suits[10]; };
struct UUIDData { uint32_t error; };       // ... the rest of the struct is left as handed in
struct UpgradeStatus { uint32_t error; uint32_t successes; uint32_t failures; };

static const int32_t PortNotOpened = -1;

static void NotOpened(UpgradeStatus* status) { status->error = (uint32_t)PortNotOpened; }

extern "C" {

void GetSuitComs(ComData* comStruct) { std::memset(comStruct, 0, sizeof(ComData)); }

void GetUUID(const char*, UUIDData* uuid) { uuid->error = (uint32_t)PortNotOpened; }

int32_t readNetworkConfiguration(const char*, void*) { return PortNotOpened; }

int32_t writeNetworkConfiguration(const char*, const char*, const char*, const char*, uint32_t,
                                  const char*, const char*, const char*, uint32_t, uint32_t,
                                  uint32_t, uint32_t) { return PortNotOpened; }

int32_t writeHUBSerialNumber(const char*, const char*, const char*) { return PortNotOpened; }

int32_t scanAvailableNetworks(const char*, uint8_t, uint8_t, void*) { return PortNotOpened; }

void UpgradeHub(const char*, const char*, UpgradeStatus* status) { NotOpened(status); }

void UpgradeSensors(const char*, const char*, UpgradeStatus* status) { NotOpened(status); }

void UpgradeSensorsFromBoot(const char*, const char*, UpgradeStatus* status) { NotOpened(status); }

int32_t UpgradeRedpineModule(const char*, const char*) { return PortNotOpened; }

int32_t SetRedpineRegion(const char*, uint32_t) { return PortNotOpened; }

uint32_t GetRedpineRegion(const char*) { return 0; } // NONE, as its callers answer a failed read

int32_t LogRedpineVersion(const char*) { return PortNotOpened; }

int32_t LogSensorInformation(const char*) { return PortNotOpened; }

void InitializeLogger(const char*) {}

uint32_t ReadLog(const char*, void*) { return 0; } // no bytes; the log struct stays empty

}
