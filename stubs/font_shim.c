/*
 * Stand-in fix for Mono's libgdiplus 6.1 (pango text): text in a PrivateFontCollection font draws
 * as empty boxes, because libgdiplus hands the collection's fontconfig set to pango before any
 * font is added, and pango never sees the fonts added later. This LD_PRELOAD shim remembers which
 * pango font map uses which fontconfig set, and tells pango the set changed after each font is
 * added. Not part of the program; build and use it like stubs/pty_shim.c:
 *   gcc -shared -fPIC -o stubs/font_shim.so stubs/font_shim.c -ldl
 *   LD_PRELOAD=$PWD/stubs/font_shim.so mono ...
 */
#define _GNU_SOURCE
#include <dlfcn.h>

typedef struct _FcConfig FcConfig;
typedef struct _PangoFcFontMap PangoFcFontMap;

#define MAX_MAPS 64
static struct { PangoFcFontMap *map; FcConfig *config; } maps[MAX_MAPS];
static int count;

void pango_fc_font_map_set_config(PangoFcFontMap *map, FcConfig *config)
{
    void (*real)(PangoFcFontMap *, FcConfig *) = dlsym(RTLD_NEXT, "pango_fc_font_map_set_config");
    if (config && count < MAX_MAPS) {
        maps[count].map = map;
        maps[count].config = config;
        count++;
    }
    real(map, config);
}

int FcConfigAppFontAddFile(FcConfig *config, const unsigned char *file)
{
    int (*real)(FcConfig *, const unsigned char *) = dlsym(RTLD_NEXT, "FcConfigAppFontAddFile");
    void (*changed)(PangoFcFontMap *) = dlsym(RTLD_DEFAULT, "pango_fc_font_map_config_changed");
    int result = real(config, file);
    for (int i = 0; i < count && changed; i++)
        if (maps[i].config == config)
            changed(maps[i].map);
    return result;
}
