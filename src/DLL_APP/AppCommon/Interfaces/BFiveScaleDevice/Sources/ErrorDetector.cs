namespace POPsAPI.Helper {
}
