// Stand-in for WindowsStudio3, the studio's own Windows helper library (recycle bin, folder picker,
// window calls) that WindowsExtensions declares. RecycleFile moves the item into the freedesktop.org
// trash; there is no native window here, so the window calls do nothing and the picker answers
// cancelled.
#include <cctype>
#include <cerrno>
#include <cstdio>
#include <cstdlib>
#include <ctime>
#include <fcntl.h>
#include <filesystem>
#include <string>
#include <unistd.h>

namespace fs = std::filesystem;

// The Path= value of a .trashinfo: the absolute path, escaped as in a URI ('/' kept).
static std::string Escape(const std::string& path)
{
    std::string out;
    for (unsigned char c : path)
    {
        if (isalnum(c) || std::string("/-_.!~*'()").find(c) != std::string::npos)
            out += c;
        else
        {
            char hex[4];
            snprintf(hex, sizeof hex, "%%%02X", c);
            out += hex;
        }
    }
    return out;
}

extern "C" int RecycleFile(char* path)
{
    std::error_code ec;
    fs::path item = fs::absolute(fs::path(path), ec);
    if (ec || !fs::exists(fs::symlink_status(item, ec)))
        return 0;
    if (!item.has_filename())
        item = item.parent_path();

    const char* dataHome = getenv("XDG_DATA_HOME");
    const char* home = getenv("HOME");
    fs::path trash = dataHome && *dataHome ? fs::path(dataHome) / "Trash" : fs::path(home ? home : "") / ".local/share/Trash";
    fs::create_directories(trash / "files", ec);
    fs::create_directories(trash / "info", ec);

    // A taken name gets a number before its extension: take.srec, take.2.srec, take.3.srec ...
    std::string stem = item.stem().string(), ext = item.extension().string(), name = item.filename().string();
    fs::path info;
    int fd = -1;
    for (int n = 1; fd < 0; n++)
    {
        if (n > 1)
            name = stem + "." + std::to_string(n) + ext;
        if (fs::exists(fs::symlink_status(trash / "files" / name, ec)))
            continue;
        info = trash / "info" / (name + ".trashinfo");
        fd = open(info.c_str(), O_WRONLY | O_CREAT | O_EXCL, 0600);
        if (fd < 0 && errno != EEXIST)
            return 0;
    }

    char date[32];
    time_t now = time(nullptr);
    struct tm local;
    strftime(date, sizeof date, "%Y-%m-%dT%H:%M:%S", localtime_r(&now, &local));
    std::string text = "[Trash Info]\nPath=" + Escape(item.string()) + "\nDeletionDate=" + date + "\n";
    bool written = write(fd, text.data(), text.size()) == (ssize_t)text.size();
    close(fd);

    fs::path target = trash / "files" / name;
    bool moved = written && rename(item.c_str(), target.c_str()) == 0;
    if (!moved && written && errno == EXDEV)
    {
        // Another file system: copy, then remove the original.
        fs::copy(item, target, fs::copy_options::recursive | fs::copy_options::copy_symlinks, ec);
        moved = !ec && fs::remove_all(item, ec) > 0 && !ec;
    }
    if (!moved)
        fs::remove(info, ec);
    return moved ? 1 : 0;
}

// The caller's marshaller frees a returned string, so "cancelled" is no string at all.
extern "C" char* BrowseFolder(void*, char*) { return nullptr; }

extern "C" void* SetMinimumSize(void*, int, int) { return nullptr; }

extern "C" void Maximize(void*) {}

extern "C" int ToggleFullscreen(void*) { return 0; }

extern "C" void KeepAlive(void*) {}

extern "C" const char* Talk() { return "WindowsStudio3 stand-in: no native window on this machine"; }
