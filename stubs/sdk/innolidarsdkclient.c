/*
 * Stand-in for the native LiDAR SDK "innolidarsdkclient" (libinnolidarsdkclient.so), which is not
 * available here. Only the functions UDPClient calls (see its DllImports) are provided, written from
 * the callers. Built by stubs/Stubs.csproj (an Exec of gcc) and copied into every output folder.
 *
 * How it talks to the LiDAR stand-in (stubs/Peers/LidarPeer.Stream.cs), on UDP:
 *   open_live connects a UDP socket to lidar_ip:port. The LiDAR stand-in listens for UDP on the same
 *   number as its HTTP port. Requests are short text datagrams:
 *     "model"  -> the LiDAR answers "model <name>" (get_model waits up to 0.5 s for it);
 *     "hello"  -> sent by start and then once a second: the LiDAR streams its packets to this socket
 *                 for the next 3 s;
 *     "bye"    -> sent by stop: the LiDAR stops streaming to this socket.
 *   udp_port is not used: the packets come back to the socket that sent the requests.
 *   One SDK thread receives for every started handle and calls that handle's data callback, so data
 *   callbacks never run at the same time. stop() returns only when no callback of the handle runs.
 *   Log and message callbacks are called on the caller's thread (start, stop, failures).
 *
 * Packets (little endian) share a 70-byte header: [0] u16 magic 0x176A, [2] u8 major version,
 * [10] u32 total length, [15] u8 lidar type, [16] f64 frame start time (us), [26] u64 frame id,
 * [38] u8 item type, [39] u24 item count, [42] u16 item stride, [48] flags (0x02 reflectivity).
 *
 * Raw items sent by the LiDAR stand-in (its own layout): item type 0x05, stride 24:
 *   +0 u16 time (10 us)   +2 u16 scan_id   +4 u16 scan_idx   +6 u16 refl   +8 u16 intensity
 *   +10 u8 facet  +11 u8 channel  +12 u8 roi  +13 u8 is_2nd_return  +14 u8 multi_return  +15 u8 0
 *   +16 u32 radius (mm)   +20 i16 azimuth (0.01 deg, + to the right)   +22 i16 elevation (0.01 deg, + up)
 * XYZ items written by the converters: item type 0x06, stride 40:
 *   +0 f32 x (right), y (down), z (forward), radius (m)  +16 u16 time  +18 u16 scan_id  +20 u16 scan_idx
 *   +30 u16 refl  +32 u16 intensity  +34 u8 facet  +35 u8 channel  +37 u8 roi  +38 u8 is_2nd_return
 *   +39 u8 multi_return (other bytes 0).
 * Packets already holding XYZ items (types 4, 6, 8, 10, 12, 15) are copied unchanged. Item types 13
 * and 16 need the maker's angle tables, which are not here: those packets are not converted (FALSE).
 */
#include <arpa/inet.h>
#include <errno.h>
#include <math.h>
#include <netinet/in.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <time.h>
#include <unistd.h>

#define API __attribute__((visibility("default")))
#define MAX_LIDARS 64
#define HEADER 70
#define MAX_PACKET 65535
#define RAW_TYPE 0x05
#define RAW_STRIDE 24
#define XYZ_TYPE 0x06
#define XYZ_STRIDE 40

typedef int (*message_cb)(int handle, void *ctx, uint32_t from_remote, int level, int code, const char *msg);
typedef void (*data_cb)(int handle, void *ctx, const uint8_t *packet);
typedef int (*status_cb)(int handle, void *ctx, const void *packet);
typedef int (*hosttime_cb)(int handle, void *ctx);
typedef void (*log_cb)(void *ctx, int level, const char *header1, const char *header2, const char *msg);

typedef struct
{
    int handle; /* 0: free slot */
    int fd;
    int started;
    char name[64];
    char model[32];
    message_cb on_message;
    data_cb on_data;
    void *ctx;
    struct timespec last_hello;
} lidar;

static lidar lidars[MAX_LIDARS];
static int next_handle = 1;
static pthread_mutex_t gate = PTHREAD_MUTEX_INITIALIZER;
static pthread_t receiver;
static int receiver_running;
static log_cb on_log;
static void *log_ctx;

static void sdk_log(int level, const char *name, const char *msg)
{
    if (on_log)
    {
        on_log(log_ctx, level, "sdk", name, msg);
    }
}

static lidar *find(int handle)
{
    for (int i = 0; i < MAX_LIDARS; i++)
    {
        if (handle != 0 && lidars[i].handle == handle)
        {
            return &lidars[i];
        }
    }
    return NULL;
}

static double seconds_since(const struct timespec *t)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    return (now.tv_sec - t->tv_sec) + (now.tv_nsec - t->tv_nsec) / 1e9;
}

static void send_text(lidar *l, const char *text)
{
    send(l->fd, text, strlen(text), MSG_DONTWAIT);
}

/* The SDK thread: waits on every started handle's socket and hands each packet to its callback. */
static void *receive_loop(void *unused)
{
    (void)unused;
    static uint8_t buffer[MAX_PACKET + 1];
    for (;;)
    {
        struct pollfd fds[MAX_LIDARS];
        int slots[MAX_LIDARS];
        int n = 0;
        pthread_mutex_lock(&gate);
        if (!receiver_running)
        {
            pthread_mutex_unlock(&gate);
            return NULL;
        }
        for (int i = 0; i < MAX_LIDARS; i++)
        {
            if (lidars[i].handle != 0 && lidars[i].started)
            {
                if (seconds_since(&lidars[i].last_hello) >= 1.0)
                {
                    send_text(&lidars[i], "hello");
                    clock_gettime(CLOCK_MONOTONIC, &lidars[i].last_hello);
                }
                fds[n].fd = lidars[i].fd;
                fds[n].events = POLLIN;
                fds[n].revents = 0;
                slots[n++] = i;
            }
        }
        pthread_mutex_unlock(&gate);
        if (n == 0 || poll(fds, n, 100) <= 0)
        {
            if (n == 0)
            {
                usleep(20000);
            }
            continue;
        }
        for (int k = 0; k < n; k++)
        {
            if (!(fds[k].revents & (POLLIN | POLLERR)))
            {
                continue;
            }
            pthread_mutex_lock(&gate);
            lidar *l = &lidars[slots[k]];
            if (l->handle != 0 && l->started && l->fd == fds[k].fd)
            {
                ssize_t got;
                /* Drain what is queued; the gate is held so that stop() waits for the callback. */
                while ((got = recv(l->fd, buffer, MAX_PACKET, MSG_DONTWAIT)) > 0 || (got < 0 && errno == ECONNREFUSED))
                {
                    if (got < HEADER || buffer[0] != 0x6A || buffer[1] != 0x17)
                    {
                        continue;
                    }
                    uint32_t size = buffer[10] | buffer[11] << 8 | buffer[12] << 16 | (uint32_t)buffer[13] << 24;
                    if (size < HEADER || size > (uint32_t)got)
                    {
                        continue;
                    }
                    if (l->on_data)
                    {
                        l->on_data(l->handle, l->ctx, buffer);
                    }
                }
            }
            pthread_mutex_unlock(&gate);
        }
    }
}

API const char *beltarix_api_version(void)
{
    return "innolidarsdkclient stand-in 1.0";
}

API int beltarix_lidar_open_live(const char *name, const char *lidar_ip, uint16_t port, int protocol, int udp_port)
{
    (void)protocol;
    (void)udp_port;
    struct sockaddr_in addr;
    memset(&addr, 0, sizeof addr);
    addr.sin_family = AF_INET;
    addr.sin_port = htons(port);
    if (lidar_ip == NULL || inet_pton(AF_INET, lidar_ip, &addr.sin_addr) != 1)
    {
        sdk_log(1, name ? name : "", "open_live: bad lidar ip");
        return -1;
    }
    int fd = socket(AF_INET, SOCK_DGRAM, 0);
    if (fd < 0)
    {
        return -1;
    }
    int size = 8 * 1024 * 1024;
    if (setsockopt(fd, SOL_SOCKET, SO_RCVBUFFORCE, &size, sizeof size) != 0)
    {
        setsockopt(fd, SOL_SOCKET, SO_RCVBUF, &size, sizeof size);
    }
    if (connect(fd, (struct sockaddr *)&addr, sizeof addr) != 0)
    {
        close(fd);
        return -1;
    }
    pthread_mutex_lock(&gate);
    lidar *l = NULL;
    for (int i = 0; i < MAX_LIDARS && l == NULL; i++)
    {
        if (lidars[i].handle == 0)
        {
            l = &lidars[i];
        }
    }
    int handle = -1;
    if (l != NULL)
    {
        memset(l, 0, sizeof *l);
        handle = l->handle = next_handle++;
        l->fd = fd;
        snprintf(l->name, sizeof l->name, "%s", name ? name : "");
    }
    else
    {
        close(fd);
    }
    pthread_mutex_unlock(&gate);
    return handle;
}

API int beltarix_lidar_set_callbacks(int handle, message_cb message_callback, data_cb data_callback,
                                     status_cb status_callback, hosttime_cb get_host_time, void *ctx)
{
    (void)status_callback;
    (void)get_host_time;
    pthread_mutex_lock(&gate);
    lidar *l = find(handle);
    if (l != NULL)
    {
        l->on_message = message_callback;
        l->on_data = data_callback;
        l->ctx = ctx;
    }
    pthread_mutex_unlock(&gate);
    return l != NULL ? 0 : -1;
}

API void beltarix_lidar_log_callback(log_cb callback, void *ctx)
{
    on_log = callback;
    log_ctx = ctx;
}

/* Asks the LiDAR for its model name ("model" -> "model <name>"); <0 when it does not answer. */
API int beltarix_lidar_get_model(int handle, char *buffer, int buffer_len)
{
    pthread_mutex_lock(&gate);
    lidar *l = find(handle);
    int fd = l != NULL && !l->started ? l->fd : -1;
    char known[32];
    snprintf(known, sizeof known, "%s", l != NULL ? l->model : "");
    pthread_mutex_unlock(&gate);
    if (l == NULL || buffer == NULL || buffer_len <= 0)
    {
        return -1;
    }
    if (fd < 0)
    {
        /* Started: the SDK thread owns the socket; answer what was read before. */
        if (known[0] == 0)
        {
            return -1;
        }
        snprintf(buffer, buffer_len, "%s", known);
        return 0;
    }
    char reply[64];
    send(fd, "model", 5, 0);
    struct timespec asked;
    clock_gettime(CLOCK_MONOTONIC, &asked);
    while (seconds_since(&asked) < 0.5)
    {
        struct pollfd p = {fd, POLLIN, 0};
        if (poll(&p, 1, 50) <= 0)
        {
            continue;
        }
        ssize_t got = recv(fd, reply, sizeof reply - 1, MSG_DONTWAIT);
        if (got < 0 && errno == ECONNREFUSED)
        {
            sdk_log(1, l->name, "get_model: no LiDAR answers at this port");
            return -1;
        }
        if (got > 6 && memcmp(reply, "model ", 6) == 0)
        {
            reply[got] = 0;
            pthread_mutex_lock(&gate);
            if (find(handle) == l)
            {
                snprintf(l->model, sizeof l->model, "%.31s", reply + 6);
            }
            pthread_mutex_unlock(&gate);
            snprintf(buffer, buffer_len, "%s", reply + 6);
            return 0;
        }
    }
    sdk_log(1, l->name, "get_model: the LiDAR did not answer");
    return -1;
}

API int beltarix_lidar_get_anglehv_table(int handle, uint8_t *anglehv_table)
{
    (void)handle;
    (void)anglehv_table;
    return -1; /* the stand-in LiDAR has no angle table */
}

API int beltarix_lidar_set_attribute_string(int handle, const char *attribute, const char *buffer)
{
    (void)attribute;
    (void)buffer;
    pthread_mutex_lock(&gate);
    int found = find(handle) != NULL;
    pthread_mutex_unlock(&gate);
    return found ? 0 : -1;
}

API int beltarix_lidar_set_config_name_value(int handle, const char *name, const char *value)
{
    return beltarix_lidar_set_attribute_string(handle, name, value);
}

API int beltarix_lidar_start(int handle)
{
    pthread_mutex_lock(&gate);
    lidar *l = find(handle);
    if (l == NULL)
    {
        pthread_mutex_unlock(&gate);
        return -1;
    }
    char msg[160];
    snprintf(msg, sizeof msg, "start: streaming for handle %d", handle);
    l->started = 1;
    send_text(l, "hello");
    clock_gettime(CLOCK_MONOTONIC, &l->last_hello);
    message_cb on_message = l->on_message;
    void *ctx = l->ctx;
    char name[64];
    snprintf(name, sizeof name, "%s", l->name);
    if (!receiver_running)
    {
        receiver_running = pthread_create(&receiver, NULL, receive_loop, NULL) == 0;
        if (receiver_running)
        {
            pthread_detach(receiver);
        }
    }
    pthread_mutex_unlock(&gate);
    sdk_log(2, name, msg);
    if (on_message)
    {
        on_message(handle, ctx, 0, 2, 0, msg);
    }
    return 0;
}

API int beltarix_lidar_stop(int handle)
{
    /* Taking the gate waits for a data callback of this handle that is running now. */
    pthread_mutex_lock(&gate);
    lidar *l = find(handle);
    if (l != NULL && l->started)
    {
        l->started = 0;
        send_text(l, "bye");
    }
    char name[64];
    snprintf(name, sizeof name, "%s", l != NULL ? l->name : "");
    pthread_mutex_unlock(&gate);
    if (l != NULL)
    {
        sdk_log(2, name, "stop");
    }
    return l != NULL ? 0 : -1;
}

API int beltarix_lidar_close(int handle)
{
    pthread_mutex_lock(&gate);
    lidar *l = find(handle);
    if (l != NULL)
    {
        if (l->started)
        {
            send_text(l, "bye");
        }
        close(l->fd);
        memset(l, 0, sizeof *l);
    }
    pthread_mutex_unlock(&gate);
    return l != NULL ? 0 : -1;
}

static uint16_t u16(const uint8_t *p) { return (uint16_t)(p[0] | p[1] << 8); }
static uint32_t u32(const uint8_t *p) { return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24; }
static void put16(uint8_t *p, uint16_t v) { p[0] = v & 0xFF; p[1] = v >> 8; }
static void put32(uint8_t *p, uint32_t v) { p[0] = v & 0xFF; p[1] = (v >> 8) & 0xFF; p[2] = (v >> 16) & 0xFF; p[3] = v >> 24; }
static void putf(uint8_t *p, float v) { memcpy(p, &v, 4); } /* little-endian host */

/* Raw (type 0x05) to XYZ (type 0x06): spherical to cartesian, x right, y down, z forward. */
static int convert(const uint8_t *src, uint8_t *dst, int dst_size)
{
    if (src == NULL || dst == NULL || u16(src) != 0x176A)
    {
        return 0;
    }
    uint32_t size = u32(src + 10);
    if (size < HEADER || size > MAX_PACKET)
    {
        return 0;
    }
    uint8_t type = src[38];
    if (type == 4 || type == 6 || type == 8 || type == 10 || type == 12 || type == 15)
    {
        if ((int)size > dst_size)
        {
            return 0;
        }
        memmove(dst, src, size);
        return 1;
    }
    if (type != RAW_TYPE)
    {
        return 0;
    }
    uint32_t count = src[39] | src[40] << 8 | src[41] << 16;
    uint16_t stride = u16(src + 42);
    uint64_t out = HEADER + (uint64_t)count * XYZ_STRIDE;
    if (stride < RAW_STRIDE || HEADER + (uint64_t)count * stride > size || out > (uint64_t)dst_size || out > MAX_PACKET)
    {
        return 0;
    }
    memmove(dst, src, HEADER);
    dst[38] = XYZ_TYPE;
    put16(dst + 42, XYZ_STRIDE);
    put32(dst + 10, (uint32_t)out);
    const double deg = 3.14159265358979323846 / 180.0;
    for (uint32_t i = 0; i < count; i++)
    {
        const uint8_t *s = src + HEADER + (size_t)i * stride;
        uint8_t *d = dst + HEADER + (size_t)i * XYZ_STRIDE;
        double r = u32(s + 16) / 1000.0;
        double az = (int16_t)u16(s + 20) / 100.0 * deg;
        double el = (int16_t)u16(s + 22) / 100.0 * deg;
        uint8_t item[RAW_STRIDE];
        memcpy(item, s, RAW_STRIDE);
        memset(d, 0, XYZ_STRIDE);
        putf(d + 0, (float)(r * cos(el) * sin(az)));
        putf(d + 4, (float)(-r * sin(el)));
        putf(d + 8, (float)(r * cos(el) * cos(az)));
        putf(d + 12, (float)r);
        memcpy(d + 16, item + 0, 6); /* time, scan_id, scan_idx */
        memcpy(d + 30, item + 6, 4); /* refl, intensity */
        d[34] = item[10];
        d[35] = item[11];
        d[37] = item[12];
        d[38] = item[13];
        d[39] = item[14];
    }
    return 1;
}

API int beltarix_lidar_convert_to_xyz_pointcloud(const uint8_t *src, uint8_t *dst, int dst_size, int append)
{
    (void)append; /* the callers never append */
    return convert(src, dst, dst_size);
}

API int beltarix_lidar_convert_to_xyz_pointcloud2(const uint8_t *src, uint8_t *dst, int dst_size, int crc_disable,
                                                  const uint8_t *hvangle_table)
{
    (void)crc_disable;
    (void)hvangle_table; /* raw type 0x05 needs no table; types 13 and 16 are refused by convert() */
    return convert(src, dst, dst_size);
}
