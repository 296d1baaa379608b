/* Stand-in for the Windows crypt32.dll data protection (CryptProtectData/CryptUnprotectData).
 * It is not encryption: the protected blob is a plain reversible transform of the data together
 * with its description, enough for the parts that keep secrets to store and read them back.
 * Blob: "STDP" | description length in UTF-16 units (4 bytes) | description (UTF-16) | data,
 * every byte after the magic XOR-ed with a fixed mask. Output buffers are malloc'ed, so the
 * caller frees them with Marshal.FreeHGlobal; the description with the marshaller's free. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
	int32_t cbData;
	uint8_t *pbData;
} DATA_BLOB;

static const uint8_t magic[4] = { 'S', 'T', 'D', 'P' };
#define MASK 0x5A

static void mask(uint8_t *p, size_t n)
{
	while (n--)
		*p++ ^= MASK;
}

static size_t wlen(const uint16_t *s)
{
	size_t n = 0;
	while (s && s[n])
		n++;
	return n;
}

int CryptProtectData(DATA_BLOB *in, const uint16_t *descr, uint32_t entropy, uint32_t reserved,
		uint32_t prompt, int flags, DATA_BLOB *out)
{
	uint32_t n = (uint32_t)wlen(descr);
	size_t size = 8 + 2 * (size_t)n + in->cbData;
	uint8_t *p = malloc(size ? size : 1);

	if (!p)
		return 0;
	memcpy(p, magic, 4);
	memcpy(p + 4, &n, 4);
	memcpy(p + 8, descr, 2 * (size_t)n);
	memcpy(p + 8 + 2 * (size_t)n, in->pbData, in->cbData);
	mask(p + 4, size - 4);
	out->pbData = p;
	out->cbData = (int32_t)size;
	return 1;
}

int CryptUnprotectData(DATA_BLOB *in, uint16_t **descr, uint32_t entropy, uint32_t reserved,
		uint32_t prompt, int flags, DATA_BLOB *out)
{
	uint8_t *p;
	uint32_t n;
	size_t data;

	if (in->cbData < 8 || memcmp(in->pbData, magic, 4))
		return 0;
	p = malloc(in->cbData);
	if (!p)
		return 0;
	memcpy(p, in->pbData, in->cbData);
	mask(p + 4, in->cbData - 4);
	memcpy(&n, p + 4, 4);
	if ((size_t)in->cbData < 8 + 2 * (size_t)n) {
		free(p);
		return 0;
	}
	data = in->cbData - 8 - 2 * (size_t)n;
	if (descr) {
		*descr = malloc(2 * (size_t)n + 2);
		memcpy(*descr, p + 8, 2 * (size_t)n);
		(*descr)[n] = 0;
	}
	memmove(p, p + 8 + 2 * (size_t)n, data);
	out->pbData = p;
	out->cbData = (int32_t)data;
	return 1;
}
