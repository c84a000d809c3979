#!/usr/bin/env bash
# Gives this machine an interface NetInfo lists (it takes only 10/8 and 192.168/16 addresses):
# a veth pair, the address on one end, both ends up. Runs as root; does nothing when it is there.
# No traffic goes to this range except to the address below, which is this machine's own.
set -euo pipefail
addr=${RALVAVIK_VETH_ADDR:-10.77.0.1/24}
if ! ip link show ralvavik0 >/dev/null 2>&1; then
    ip link add ralvavik0 type veth peer name ralvavik1
fi
for end in ralvavik0 ralvavik1; do sysctl -qw "net.ipv6.conf.$end.disable_ipv6=1"; done
ip addr show dev ralvavik0 | grep -q " ${addr%/*}/" || ip addr add "$addr" dev ralvavik0
ip link set ralvavik1 up
ip link set ralvavik0 up
