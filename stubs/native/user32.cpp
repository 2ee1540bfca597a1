// Stand-in for user32.dll, the Windows window manager: only the three calls WindowsExtensions makes.
// There is no native window here, so none is found and none is renamed.

extern "C" void* GetActiveWindow() { return nullptr; }

extern "C" int SetWindowText(void*, const char*) { return 0; }

extern "C" void* FindWindow(const char*, const char*) { return nullptr; }
