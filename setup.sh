#!/usr/bin/env bash
# Installs what a fresh Debian machine (x86-64 or Arm64) lacks to build, test and run the game.
set -euo pipefail
SUDO=""
[ "$(id -u)" -eq 0 ] || SUDO="sudo"

# Arm64 gets no native SDL2, OpenAL, FreeType or FreeImage from MonoGame's packages: Debian's load in their place
$SUDO apt-get update -qq
DEBIAN_FRONTEND=noninteractive $SUDO apt-get install -y -qq --no-install-recommends \
    libsdl2-2.0-0 libopenal-dev libfreetype-dev libfreeimage-dev \
    xvfb xauth fontconfig fonts-dejavu-core ffmpeg imagemagick wamerican >/dev/null

# MGCB's WAV importer runs mgcb-ffprobe and mgcb-ffmpeg from PATH
$SUDO ln -sf "$(command -v ffprobe)" /usr/local/bin/mgcb-ffprobe
$SUDO ln -sf "$(command -v ffmpeg)" /usr/local/bin/mgcb-ffmpeg

# the content builder named in .config/dotnet-tools.json
cd "$(dirname "$0")"
dotnet tool restore
