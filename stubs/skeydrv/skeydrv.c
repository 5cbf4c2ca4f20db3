/*
 * Stand-in for the SmartKey licence key driver (skeydrv.dll). No key and no driver exist on these
 * machines, so msclink answers every command with ST_NO_KEY and writes nothing else: no setting,
 * file or date makes it answer a key. Mono loads it for "skeydrv.dll" as libskeydrv.so.
 */
#include <stdint.h>

/* The packed layout of SKEYDRV.SKEY_DATA (src/Utilities/SKEYDRV.cs). */
#pragma pack(push, 1)
typedef struct
{
    int16_t lpt;
    uint8_t command;
    uint8_t label[16];
    uint8_t password[16];
    uint8_t data[64];
    int16_t fail_counter;
    uint8_t status;
    uint8_t ext_data[352];
} SKEY_DATA;
#pragma pack(pop)

enum { ST_NO_KEY = 2 };

void msclink(SKEY_DATA *key)
{
    key->status = ST_NO_KEY;
}
